using System;
using System.Diagnostics;
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Processing;

namespace Utilities.WPF.Photo
{
    /// <summary>
    /// Picture helpers that need no WPF.
    /// </summary>
    public static class ImageHelper
    {
        private const int ThumbnailSize = 100;

        /// <summary>
        /// A JPEG thumbnail of the picture, at most 100 pixels on its longer side (a smaller
        /// picture keeps its size); null when the file is no picture that can be read.
        /// </summary>
        public static byte[] GetPhotoThumbnailData(string imagePath)
        {
            try
            {
                using (Image image = Image.Load(imagePath))
                using (MemoryStream stream = new MemoryStream())
                {
                    if (image.Width > ThumbnailSize || image.Height > ThumbnailSize)
                    {
                        image.Mutate(x => x.Resize(new ResizeOptions { Size = new Size(ThumbnailSize, ThumbnailSize), Mode = ResizeMode.Max }));
                    }
                    image.SaveAsJpeg(stream);
                    return stream.ToArray();
                }
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("GetPhotoThumbnailData " + imagePath + ": " + ex.Message);
                return null;
            }
        }
    }
}
