using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Utilities.WPF.Photo
{
    /// <summary>
    /// ImageHelper's member that needs WPF: ImageHelper itself lives in Utilities, which stays
    /// free of WPF, so this one is added to it from here.
    /// </summary>
    public static class ImageHelperWPF
    {
        extension(ImageHelper)
        {
            /// <summary>
            /// The picture in the bytes, decoded at decodeWidth pixels wide when that is given;
            /// null when there are no bytes or they are no picture.
            /// </summary>
            public static ImageSource GetBitMapSource(byte[] bytes, int decodeWidth = 0)
            {
                if (bytes == null || bytes.Length == 0)
                {
                    return null;
                }
                try
                {
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = new MemoryStream(bytes);
                    if (decodeWidth > 0)
                    {
                        image.DecodePixelWidth = decodeWidth;
                    }
                    image.EndInit();
                    image.Freeze();
                    return image;
                }
                catch (Exception ex)
                {
                    Trace.TraceWarning("GetBitMapSource: " + ex.Message);
                    return null;
                }
            }
        }
    }
}
