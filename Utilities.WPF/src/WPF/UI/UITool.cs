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
        /// A wrapping text block of text in foreground, where placeholder stands for a button
        /// showing linkText (in the style under styleKey, when one is named) that runs command.
        /// </summary>
        public static TextBlock CreateClickTextBlock(string text, Brush foreground, string placeholder, string linkText, ICommand command, string styleKey = null, Thickness margin = default)
        {
            TextBlock block = new TextBlock { Foreground = foreground, TextWrapping = TextWrapping.Wrap };
            string[] parts = text.Split(new[] { placeholder }, System.StringSplitOptions.None);
            for (int i = 0; i < parts.Length; i++)
            {
                if (i > 0)
                {
                    Button link = new Button { Content = linkText, Command = command, Margin = margin };
                    if (styleKey != null)
                        link.SetResourceReference(FrameworkElement.StyleProperty, styleKey);
                    block.Inlines.Add(new InlineUIContainer(link));
                }
                block.Inlines.Add(new Run(parts[i]));
            }
            return block;
        }
    }
}
