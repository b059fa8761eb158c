namespace Service.Export.ExportService.Android.DataConvert
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;

    /// <summary>
    /// Calendars as IMBCalendarAccount, both for the phone and for the PC: IMBCalendarAccount items
    /// as they are, and the events of .ics files (given by path), one account per file.
    /// </summary>
    internal class ConvertCalendar : ConvertBase
    {
        internal override List<object> ConvertToExportToDeviceModel(List<object> list)
        {
            var accounts = new List<object>();
            foreach (var item in list)
            {
                if (item is IMBCalendarAccount account)
                {
                    accounts.Add(account);
                }
                else if (item is string path && File.Exists(path))
                {
                    accounts.Add(ReadCalendar(Path.GetFileNameWithoutExtension(path), File.ReadAllText(path)));
                }
            }
            return accounts;
        }

        internal override List<object> ConvertToExportToPCModel(List<object> list)
        {
            return ConvertToExportToDeviceModel(list);
        }

        /// <summary>
        /// The VEVENTs of an iCalendar text: title, start and end (milliseconds since 1970, UTC),
        /// location and description.
        /// </summary>
        private static IMBCalendarAccount ReadCalendar(string name, string text)
        {
            var account = new IMBCalendarAccount { AName = name ?? "" };
            IMBCalendarAccount.Types.Event calendarEvent = null;
            foreach (var rawLine in text.Replace("\r\n ", "").Replace("\n ", "").Split('\n'))
            {
                var line = rawLine.TrimEnd('\r');
                int colon = line.IndexOf(':');
                if (colon < 0)
                {
                    continue;
                }
                var key = line.Substring(0, colon).Split(';')[0].ToUpperInvariant();
                var value = line.Substring(colon + 1).Trim();
                if (key == "BEGIN" && value == "VEVENT")
                {
                    calendarEvent = new IMBCalendarAccount.Types.Event();
                }
                else if (calendarEvent == null)
                {
                    continue;
                }
                else if (key == "END" && value == "VEVENT")
                {
                    account.Event.Add(calendarEvent);
                    calendarEvent = null;
                }
                else if (key == "SUMMARY")
                {
                    calendarEvent.ETitle = value;
                }
                else if (key == "LOCATION")
                {
                    calendarEvent.ELocation = value;
                }
                else if (key == "DESCRIPTION")
                {
                    calendarEvent.EDescription = value.Replace("\\n", "\n").Replace("\\,", ",");
                }
                else if (key == "DTSTART")
                {
                    calendarEvent.EStart = ReadTime(value);
                }
                else if (key == "DTEND")
                {
                    calendarEvent.EEnd = ReadTime(value);
                }
            }
            return account;
        }

        private static long ReadTime(string value)
        {
            var styles = value.EndsWith("Z") ? DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal : DateTimeStyles.AssumeLocal | DateTimeStyles.AdjustToUniversal;
            DateTime.TryParseExact(value.TrimEnd('Z'), new[] { "yyyyMMdd'T'HHmmss", "yyyyMMdd" }, CultureInfo.InvariantCulture, styles, out DateTime time);
            return new DateTimeOffset(DateTime.SpecifyKind(time, DateTimeKind.Utc)).ToUnixTimeMilliseconds();
        }
    }
}
