using CommonServiceLocator;
using CustomControls.Controls;
using Module.Base.ViewModel;
using Prism.Regions;
using Project.Enums.Control;
using Project.Shell.Controls;
using Resource.Utilities;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Project.Shell.View
{
    /// <summary>
    /// MainView.xaml 的交互逻辑
    /// </summary>
    public partial class MainView : UserControl
    {
        private bool _isLoaded = false;

        public MainView()
        {
            InitializeComponent();
        }

        private HomeMainButton _lastOverButton;
        private double _time = 0.38;

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_isLoaded)
            {
                _isLoaded = true;
                Remove_MouseEnter(null, null);
            }
        }

        private void Remove_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            MouseLeaveChangeButtonStaus(this.Recover, ButtonStatus.Normal);
            MouseEnterChangeButtonStaus(this.Remove, ButtonStatus.ExpandHeight);
            MouseLeaveChangeButtonStaus(this.Bypass, ButtonStatus.NarrowHeight);
            MouseLeaveChangeButtonStaus(this.Extract, ButtonStatus.Normal);
            MouseLeaveChangeButtonStaus(this.Repair, ButtonStatus.Normal);
            MouseLeaveChangeButtonStaus(this.Reinstall, ButtonStatus.Normal);
            MouseLeaveChangeButtonStaus(this.Clean, ButtonStatus.Normal);
            MouseLeaveChangeButtonStaus(this.DeviceData, ButtonStatus.Normal);
        }

        private void Bypass_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            MouseLeaveChangeButtonStaus(this.Recover, ButtonStatus.Normal);
            MouseLeaveChangeButtonStaus(this.Remove, ButtonStatus.NarrowHeight);
            MouseEnterChangeButtonStaus(this.Bypass, ButtonStatus.Expand);
            MouseLeaveChangeButtonStaus(this.Extract, ButtonStatus.Normal);
            MouseLeaveChangeButtonStaus(this.Repair, ButtonStatus.Normal);
            MouseLeaveChangeButtonStaus(this.Reinstall, ButtonStatus.Normal);
            MouseLeaveChangeButtonStaus(this.Clean, ButtonStatus.Normal);
            MouseLeaveChangeButtonStaus(this.DeviceData, ButtonStatus.Normal);
        }

        private void BtnRecover_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            MouseEnterChangeButtonStaus(this.Recover, ButtonStatus.ExpandHeight);
            MouseLeaveChangeButtonStaus(this.Remove, ButtonStatus.Normal);
            MouseLeaveChangeButtonStaus(this.Bypass, ButtonStatus.Normal);
            MouseLeaveChangeButtonStaus(this.Extract, ButtonStatus.NarrowHeight);
            MouseLeaveChangeButtonStaus(this.Repair, ButtonStatus.Normal);
            MouseLeaveChangeButtonStaus(this.Reinstall, ButtonStatus.Normal);
            MouseLeaveChangeButtonStaus(this.Clean, ButtonStatus.Normal);
            MouseLeaveChangeButtonStaus(this.DeviceData, ButtonStatus.NarrowHeight);
        }

        private void Extract_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            MouseLeaveChangeButtonStaus(this.Recover, ButtonStatus.NarrowHeight);
            MouseLeaveChangeButtonStaus(this.Remove, ButtonStatus.Normal);
            MouseLeaveChangeButtonStaus(this.Bypass, ButtonStatus.Normal);
            MouseEnterChangeButtonStaus(this.Extract, ButtonStatus.ExpandHeight);
            MouseLeaveChangeButtonStaus(this.Repair, ButtonStatus.Normal);
            MouseLeaveChangeButtonStaus(this.Reinstall, ButtonStatus.Normal);
            MouseLeaveChangeButtonStaus(this.Clean, ButtonStatus.Normal);
            MouseLeaveChangeButtonStaus(this.DeviceData, ButtonStatus.NarrowHeight);
        }

        private void Recover_Click(object sender, RoutedEventArgs e)
        {
            ViewModelBase.CurrentModuleName = NavigationName.Module_DataRecovery;
            ServiceLocator.Current.GetInstance<IRegionManager>().RequestNavigate(App.MainRegion, NavigationName.Recover_MainView);
        }

        private void DeviceData_Click(object sender, RoutedEventArgs e)
        {
            ViewModelBase.CurrentModuleName = NavigationName.Module_DataManager;
            ServiceLocator.Current.GetInstance<IRegionManager>().RequestNavigate(App.MainRegion, NavigationName.DataManager_MainView);
        }

        private void DeviceData_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            MouseLeaveChangeButtonStaus(this.Recover, ButtonStatus.NarrowHeight);
            MouseLeaveChangeButtonStaus(this.Remove, ButtonStatus.Normal);
            MouseLeaveChangeButtonStaus(this.Bypass, ButtonStatus.Normal);
            MouseLeaveChangeButtonStaus(this.Extract, ButtonStatus.NarrowHeight);
            MouseLeaveChangeButtonStaus(this.Repair, ButtonStatus.Normal);
            MouseLeaveChangeButtonStaus(this.Reinstall, ButtonStatus.Normal);
            MouseLeaveChangeButtonStaus(this.Clean, ButtonStatus.Normal);
            MouseEnterChangeButtonStaus(this.DeviceData, ButtonStatus.Expand);
        }

        private void Repair_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            MouseLeaveChangeButtonStaus(this.Recover, ButtonStatus.Normal);
            MouseLeaveChangeButtonStaus(this.Remove, ButtonStatus.Normal);
            MouseLeaveChangeButtonStaus(this.Bypass, ButtonStatus.Normal);
            MouseLeaveChangeButtonStaus(this.Extract, ButtonStatus.Normal);
            MouseEnterChangeButtonStaus(this.Repair, ButtonStatus.ExpandHeight);
            MouseLeaveChangeButtonStaus(this.Reinstall, ButtonStatus.NarrowHeight);
            MouseLeaveChangeButtonStaus(this.Clean, ButtonStatus.NarrowHeight);
            MouseLeaveChangeButtonStaus(this.DeviceData, ButtonStatus.Normal);
        }

        private void Reinstall_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            MouseLeaveChangeButtonStaus(this.Recover, ButtonStatus.Normal);
            MouseLeaveChangeButtonStaus(this.Remove, ButtonStatus.Normal);
            MouseLeaveChangeButtonStaus(this.Bypass, ButtonStatus.Normal);
            MouseLeaveChangeButtonStaus(this.Extract, ButtonStatus.Normal);
            MouseLeaveChangeButtonStaus(this.Repair, ButtonStatus.NarrowHeight);
            MouseEnterChangeButtonStaus(this.Reinstall, ButtonStatus.ExpandHeight);
            MouseLeaveChangeButtonStaus(this.Clean, ButtonStatus.NarrowHeight);
            MouseLeaveChangeButtonStaus(this.DeviceData, ButtonStatus.Normal);
        }

        private void Clean_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            MouseLeaveChangeButtonStaus(this.Recover, ButtonStatus.Normal);
            MouseLeaveChangeButtonStaus(this.Remove, ButtonStatus.Normal);
            MouseLeaveChangeButtonStaus(this.Bypass, ButtonStatus.Normal);
            MouseLeaveChangeButtonStaus(this.Extract, ButtonStatus.Normal);
            MouseLeaveChangeButtonStaus(this.Repair, ButtonStatus.NarrowHeight);
            MouseLeaveChangeButtonStaus(this.Reinstall, ButtonStatus.NarrowHeight);
            MouseEnterChangeButtonStaus(this.Clean, ButtonStatus.ExpandHeight);
            MouseLeaveChangeButtonStaus(this.DeviceData, ButtonStatus.Normal);
        }

        /// <summary>
        /// The Repair tile opens the repair module in the main window's region.
        /// </summary>
        private void Repair_Click(object sender, RoutedEventArgs e)
        {
            ViewModelBase.CurrentModuleName = NavigationName.Module_SystemRepair;
            ServiceLocator.Current.GetInstance<IRegionManager>().RequestNavigate(App.MainRegion, NavigationName.Repair_MainView);
        }

        /// <summary>
        /// The Extract tile opens the extract module in the main window's region.
        /// </summary>
        private void Extract_Click(object sender, RoutedEventArgs e)
        {
            ViewModelBase.CurrentModuleName = NavigationName.Module_ExtractData;
            ServiceLocator.Current.GetInstance<IRegionManager>().RequestNavigate(App.MainRegion, NavigationName.Extract_MainView);
        }

        #region 动画设置

        private void MouseEnterChangeButtonStaus(object sender, ButtonStatus toStatus)
        {
            if (_lastOverButton != null)
                _lastOverButton.IsSelected = false;
            var current = sender as HomeMainButton;
            current.IsSelected = true;
            _lastOverButton = current;
            current.MouseEnterStoryboard(toStatus);
            FrameworkElement float_Icon = null;
            switch (current.Name)
            {
                case "Remove":
                    float_Icon = this.Unlock_New;
                    break;
                case "Bypass":
                    float_Icon = this.Bypass_New;
                    break;
                case "Repair":
                    float_Icon = this.Fix_New;
                    break;
                default:
                    break;
            }
            if (float_Icon != null)
            {
                SolidColorBrush hoverBrush = ResourceManager.GetBrushValue("Brush_Background_ModuleEntry_Hover") as SolidColorBrush;
                SolidColorBrush labelBrush = ResourceManager.GetBrushValue("Brush_Background_New_Label") as SolidColorBrush;
                CreateColorAnimation(float_Icon, hoverBrush.Color, labelBrush.Color);
                LabelAnimation(float_Icon, 1);
            }
        }

        private void MouseLeaveChangeButtonStaus(object sender, ButtonStatus toStatus)
        {
            var current = sender as HomeMainButton;
            current.MouseLeaveStoryboard(toStatus);

            FrameworkElement float_Icon = null;
            switch (current.Name)
            {
                case "Remove":
                    float_Icon = this.Unlock_New;
                    break;
                case "Bypass":
                    float_Icon = this.Bypass_New;
                    break;
                case "Repair":
                    float_Icon = this.Fix_New;
                    break;
                default:
                    break;
            }
            if (float_Icon != null)
            {
                SolidColorBrush whiteBrush = ResourceManager.GetBrushValue("Brush_Foreground_White") as SolidColorBrush;
                SolidColorBrush hoverBrush = ResourceManager.GetBrushValue("Brush_Background_ModuleEntry_Hover") as SolidColorBrush;
                CreateColorAnimation(float_Icon, whiteBrush.Color, hoverBrush.Color);
                if (toStatus == ButtonStatus.NarrowHeight)
                    LabelAnimation(float_Icon, 0.82);
                else
                    LabelAnimation(float_Icon, 1);
            }
        }

        private void LabelAnimation(FrameworkElement framework, double zoom)
        {
            Storyboard sb = new Storyboard();
            sb.Children.Add(CreateImageXAnimation(framework, zoom));
            sb.Children.Add(CreateImageYAnimation(framework, zoom));
            sb.Begin();
        }

        private void CreateColorAnimation(FrameworkElement framework, Color foreground, Color background)
        {
            Storyboard story_fore = new Storyboard();
            var rec_color1 = new ColorAnimation(foreground, new Duration(TimeSpan.FromSeconds(_time)))
            {
                EasingFunction = GetEasingFunction()
            };
            Storyboard.SetTarget(rec_color1, framework);
            Storyboard.SetTargetProperty(rec_color1, new PropertyPath(@"(TextBlock.Foreground).(SolidColorBrush.Color)"));

            var rec_color2 = new ColorAnimation(background, new Duration(TimeSpan.FromSeconds(_time)))
            {
                EasingFunction = GetEasingFunction()
            };
            Storyboard.SetTarget(rec_color2, framework);
            Storyboard.SetTargetProperty(rec_color2, new PropertyPath(@"(TextBlock.Background).(SolidColorBrush.Color)"));
            story_fore.Children.Add(rec_color1);
            story_fore.Children.Add(rec_color2);
            story_fore.Begin();
        }

        private DoubleAnimationUsingKeyFrames CreateImageXAnimation(FrameworkElement control, double tozoom)
        {
            DoubleAnimationUsingKeyFrames _doubleAnimation = CreateDoubleAnimation(control, new PropertyPath(@"(UIElement.RenderTransform).(ScaleTransform.ScaleX)"));
            _doubleAnimation.KeyFrames.Add(CreateKeyFarms(_time, tozoom));
            return _doubleAnimation;
        }

        private DoubleAnimationUsingKeyFrames CreateImageYAnimation(FrameworkElement control, double tozoom)
        {
            DoubleAnimationUsingKeyFrames _doubleAnimation = CreateDoubleAnimation(control, new PropertyPath(@"(UIElement.RenderTransform).(ScaleTransform.ScaleY)"));
            _doubleAnimation.KeyFrames.Add(CreateKeyFarms(_time, tozoom));
            return _doubleAnimation;
        }

        private DoubleAnimationUsingKeyFrames CreateDoubleAnimation(FrameworkElement element, PropertyPath propertyPath)
        {
            DoubleAnimationUsingKeyFrames _doubleAnimation = new DoubleAnimationUsingKeyFrames();
            Storyboard.SetTarget(_doubleAnimation, element);
            Storyboard.SetTargetProperty(_doubleAnimation, propertyPath);
            return _doubleAnimation;
        }

        private EasingDoubleKeyFrame CreateKeyFarms(double time, double toValue)
        {
            return new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromSeconds(time),
                Value = toValue,
                EasingFunction = GetEasingFunction()
            };
        }

        private EasingFunctionBase GetEasingFunction()
        {
            return new SineEase()
            {
                EasingMode = EasingMode.EaseInOut
            };
        }

        #endregion
    }
}
