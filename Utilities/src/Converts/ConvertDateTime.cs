using System;

namespace Utilities.Converts
{
    public static class ConvertDateTime
    {
        /// <summary>
        /// A timestamp counted from 1 January of baseYear (UTC) to local time: seconds, or
        /// milliseconds when the value is too large to be seconds.
        /// </summary>
        public static DateTime ConvertDateTimeAuto(this long timestamp, int baseYear)
        {
            DateTime start = new DateTime(baseYear, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            DateTime time = Math.Abs(timestamp) > 100000000000L ? start.AddMilliseconds(timestamp) : start.AddSeconds(timestamp);
            return time.ToLocalTime();
        }

        /// <summary>
        /// The day of a message as a chat shows it: the resource key "MessageDate_Today" or
        /// "MessageDate_Yesterday" for those days, else the date.
        /// </summary>
        public static string ConvertDateTimeToDateText(DateTime time)
        {
            if (time.Date == DateTime.Today)
                return "MessageDate_Today";
            if (time.Date == DateTime.Today.AddDays(-1))
                return "MessageDate_Yesterday";
            return time.ToString("yyyy-MM-dd");
        }
    }
}
