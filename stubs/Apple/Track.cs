// Stand-in for the iPhone media library parser: a song, book or video listed on the iPhone.
namespace GarviVo.Parsers.iTunesDB
{
    public enum MediaType
    {
        Audio,
        AudioBook,
        Movie,
        MusicVideo,
        Podcast,
        TVShow
    }

    public class FileSize
    {
        public long ByteCount { get; set; }
    }

    public class Track
    {
        public MediaType MediaType { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// With its dot, e.g. ".mp3".
        /// </summary>
        public string Extension { get; set; }
        /// <summary>
        /// The track's path on the iPhone.
        /// </summary>
        public string FilePath { get; set; }
        public FileSize FileSize { get; set; } = new FileSize();
        public long BookSize { get; set; }
    }
}
