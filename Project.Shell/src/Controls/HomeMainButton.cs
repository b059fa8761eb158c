using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Project.Shell.Controls
{
    /// <summary>
    /// The size a home tile takes: ExpandHeight is taller by one step, Expand by two, NarrowHeight
    /// shorter by one.
    /// </summary>
    public enum ButtonStatus
    {
        Normal,
        Expand,
        ExpandHeight,
        NarrowHeight
    }

    /// <summary>
    /// A tile of the home page. It takes the size of its status with an animation, and the hover
    /// colour while it is selected.
    /// </summary>
    public class HomeMainButton : Button
    {
        private const double NormalWidth = 300;
        private const double NormalHeight = 160;
        private const double HeightStep = 40;
        private static readonly Duration AnimationDuration = new Duration(TimeSpan.FromSeconds(0.38));

        private bool _isSelected;

        public HomeMainButton()
        {
            Width = NormalWidth;
            Height = NormalHeight;
            Margin = new Thickness(6);
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                if (value)
                    SetResourceReference(BackgroundProperty, "Brush_Background_ModuleEntry_Hover");
                else
                    ClearValue(BackgroundProperty);
            }
        }

        public void MouseEnterStoryboard(ButtonStatus toStatus)
        {
            AnimateHeight(toStatus);
        }

        public void MouseLeaveStoryboard(ButtonStatus toStatus)
        {
            AnimateHeight(toStatus);
        }

        private void AnimateHeight(ButtonStatus toStatus)
        {
            double height = NormalHeight;
            switch (toStatus)
            {
                case ButtonStatus.Expand:
                    height += 2 * HeightStep;
                    break;
                case ButtonStatus.ExpandHeight:
                    height += HeightStep;
                    break;
                case ButtonStatus.NarrowHeight:
                    height -= HeightStep;
                    break;
            }
            BeginAnimation(HeightProperty, new DoubleAnimation(height, AnimationDuration)
            {
                EasingFunction = new SineEase { EasingMode = EasingMode.EaseInOut }
            });
        }
    }
}
