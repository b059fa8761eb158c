using System.Windows;
using System.Windows.Media;

namespace Utilities.WPF.UI
{
    public static class UITool
    {
        /// <summary>
        /// Clips the element to its own size less margin on each side, with rounded corners (the
        /// top-left radius of cornerRadius).
        /// </summary>
        public static void Clip(FrameworkElement element, CornerRadius cornerRadius, double margin)
        {
            Rect rect = new Rect(margin, margin, element.ActualWidth - 2 * margin, element.ActualHeight - 2 * margin);
            element.Clip = new RectangleGeometry(rect, cornerRadius.TopLeft, cornerRadius.TopLeft);
        }
    }
}
