using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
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
    
        /// <summary>
        /// A wrapping text block of text in brush.
        /// </summary>
        public static TextBlock CreateTextBlock(string text, Brush brush)
        {
            return new TextBlock { Text = text, Foreground = brush, TextWrapping = TextWrapping.Wrap };
        }

        /// <summary>
        /// A wrapping text block of text in normal, where placeholder stands for value in highlight.
        /// </summary>
        public static TextBlock CreateColorTextBlock(string text, Brush normal, Brush highlight, string placeholder, string value)
        {
            TextBlock block = new TextBlock { Foreground = normal, TextWrapping = TextWrapping.Wrap };
            string[] parts = text.Split(new[] { placeholder }, System.StringSplitOptions.None);
            for (int i = 0; i < parts.Length; i++)
            {
                if (i > 0)
                    block.Inlines.Add(new Run(value) { Foreground = highlight });
                block.Inlines.Add(new Run(parts[i]));
            }
            return block;
        }

        /// <summary>
        /// A wrapping text block of text in brush, where placeholder stands for a link showing
        /// linkText that runs command; the link takes the style named when it is a link style.
        /// </summary>
        public static TextBlock CreateClickTextBlock(string text, Brush brush, string placeholder, string linkText, ICommand command, string style = null, Thickness margin = default(Thickness))
        {
            TextBlock block = new TextBlock { Foreground = brush, TextWrapping = TextWrapping.Wrap, Margin = margin };
            Style linkStyle = style == null ? null : Application.Current?.TryFindResource(style) as Style;
            string[] parts = text.Split(new[] { placeholder }, System.StringSplitOptions.None);
            for (int i = 0; i < parts.Length; i++)
            {
                if (i > 0)
                {
                    Hyperlink link = new Hyperlink(new Run(linkText)) { Command = command };
                    if (linkStyle != null && linkStyle.TargetType.IsAssignableFrom(typeof(Hyperlink)))
                        link.Style = linkStyle;
                    block.Inlines.Add(link);
                }
                block.Inlines.Add(new Run(parts[i]));
            }
            return block;
        }
    }
}
