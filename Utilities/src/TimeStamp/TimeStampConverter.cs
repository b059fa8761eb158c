namespace Utilities.TimeStamp
{
    public static class TimeStampConverter
    {
        /// <summary>
        /// An iPhone message time (since 2001-01-01, in seconds or, on newer systems, nanoseconds)
        /// as milliseconds since 1970-01-01.
        /// </summary>
        public static double ConvertHightToLowTime(long time)
        {
            const long appleEpochSeconds = 978307200L;
            long seconds = time > 100000000000L ? time / 1000000000L : time;
            return (seconds + appleEpochSeconds) * 1000d;
        }
    }
}
