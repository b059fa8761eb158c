// Stand-in for the iPhone photo library parser: a photo listed on the iPhone.
namespace CalrivioLib.Parsers.Photo
{
    public class NewPhoto
    {
        public string FileName { get; set; }
        /// <summary>
        /// The photo's path on the iPhone.
        /// </summary>
        public string FilePath { get; set; }
        public long FileSize { get; set; }
        /// <summary>
        /// Paths on the iPhone of the photo's thumbnails, tried when the photo itself cannot be copied.
        /// </summary>
        public string ThumFilePath { get; set; }
        public string ThumbnailImageDirectory { get; set; }
    }
}
