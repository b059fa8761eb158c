using Project.Enums.Data;
using Service.Export.ExportService.Android.DataConvert;
using Service.Export.Model;
using Service.Export.Style;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Utilities.AppTool;
using Utilities.Config;
using Utilities.CorrectString;

namespace Service.Export.ExportService.Android
{
    /// <summary>
    /// Writes the chosen data of a phone into its category's folder of the export folder, in the
    /// format the export settings hold for it: contacts (IMBContact, .vcf paths) as vCard or csv,
    /// calendars (IMBCalendarAccount, .ics paths) as ics or csv, call logs as html or csv, and
    /// messages as html, xls or csv (one file per chat). Each written item counts as a success.
    /// </summary>
    public class ExportToPCService : ExportBase
    {
        private int _total;
        private int _done;

        public ExportToPCService(string deviceNumber, Dictionary<DataCategory, List<object>> data)
        {
            _deviceNumber = deviceNumber;
            _exportData = data;
        }

        protected override void OnStartExport()
        {
            _total = _exportData.Sum(p => p.Value.Count);
            _done = 0;
            foreach (var data in _exportData)
            {
                CheckThread();
                if (IsSkip)
                {
                    data.Value.ForEach(p => ResultDataManager.Instance.Record(TransmissionType.CopyFile, EnumTransferResult.Skipped, p));
                    continue;
                }
                switch (data.Key)
                {
                    case DataCategory.Contact:
                    case DataCategory.Contacts:
                    case DataCategory.SimContact:
                    case DataCategory.SIMContact:
                    case DataCategory.SIMContacts:
                        ExportContacts(data.Key, new ConvertContact().ConvertToExportToPCModel(data.Value).OfType<IMBContact>().ToList());
                        break;
                    case DataCategory.Calendar:
                        ExportCalendars(new ConvertCalendar().ConvertToExportToPCModel(data.Value).OfType<IMBCalendarAccount>().ToList());
                        break;
                    case DataCategory.CallHistory:
                    case DataCategory.Call:
                        ExportCallLogs(data.Key, new ConvertCallLog().ConvertToExportToPCModel(data.Value).OfType<ECallLogModel>().ToList());
                        break;
                    case DataCategory.Chat:
                    case DataCategory.SMS:
                    case DataCategory.Message:
                    case DataCategory.Messages:
                        ExportChats(new ConvertChat().ConvertToExportToPCModel(data.Value).OfType<EMessageModel>().ToList());
                        break;
                    default:
                        WriteError($"{data.Key} is not support to export to pc");
                        data.Value.ForEach(p => ResultDataManager.Instance.Record(TransmissionType.CopyFile, EnumTransferResult.Failed, p));
                        break;
                }
                _done += data.Value.Count;
                OnExportProgressChangedEvent(_total == 0 ? 100 : _done * 100.0 / _total);
            }
        }

        private static string GetFormat(CSecondNodeKey key, string defaultFormat)
        {
            string format = ConfigTool.Instance.GetValueOfSecondNode<string>(CRootKey.SystemConfig_CommonSetting, key);
            return string.IsNullOrEmpty(format) ? defaultFormat : format.ToLowerInvariant();
        }

        private void ExportContacts(DataCategory category, List<IMBContact> contacts)
        {
            OnExportItemNameEvent(category.ToString());
            string folder = GetExportPath(category);
            if (GetFormat(CSecondNodeKey.FileSaveFormat_Contact, "vcard") == "csv")
            {
                WriteTable(Path.Combine(folder, "Contacts"), "csv", "Contacts", new[] { "Name", "Phone", "Email" },
                    contacts.Select(p => new[] { p.CName, string.Join(";", p.Phone.Select(t => t.PNumber)), string.Join(";", p.CEmail) }));
            }
            else
            {
                var text = new StringBuilder();
                foreach (var contact in contacts)
                {
                    text.Append("BEGIN:VCARD\r\nVERSION:3.0\r\n");
                    text.Append("FN:" + contact.CName + "\r\n");
                    foreach (var phone in contact.Phone)
                    {
                        text.Append($"TEL;TYPE={(phone.PType == "" ? "cell" : phone.PType)}:{phone.PNumber}\r\n");
                    }
                    foreach (var email in contact.CEmail)
                    {
                        text.Append("EMAIL:" + email + "\r\n");
                    }
                    text.Append("END:VCARD\r\n");
                }
                File.WriteAllText(Path.Combine(folder, "Contacts.vcf"), text.ToString());
            }
            ResultDataManager.Instance.AddSuccessCount(contacts.Count);
        }

        private void ExportCalendars(List<IMBCalendarAccount> accounts)
        {
            string folder = GetExportPath(DataCategory.Calendar);
            bool csv = GetFormat(CSecondNodeKey.FileSaveFormat_Calendar, "ics") == "csv";
            foreach (var account in accounts)
            {
                string name = CorrectStringTool.GetAttFileName(account.AName);
                OnExportItemNameEvent(name);
                if (csv)
                {
                    WriteTable(Path.Combine(folder, name), "csv", name, new[] { "Title", "Start", "End", "Location", "Description" },
                        account.Event.Select(p => new[] { p.ETitle, FormatTime(p.EStart), FormatTime(p.EEnd), p.ELocation, p.EDescription }));
                }
                else
                {
                    var text = new StringBuilder("BEGIN:VCALENDAR\r\nVERSION:2.0\r\nPRODID:-//Program//Export//EN\r\n");
                    foreach (var e in account.Event)
                    {
                        text.Append("BEGIN:VEVENT\r\n");
                        text.Append($"DTSTART:{DateTimeOffset.FromUnixTimeMilliseconds(e.EStart):yyyyMMdd'T'HHmmss'Z'}\r\n");
                        text.Append($"DTEND:{DateTimeOffset.FromUnixTimeMilliseconds(e.EEnd):yyyyMMdd'T'HHmmss'Z'}\r\n");
                        text.Append("SUMMARY:" + e.ETitle + "\r\n");
                        text.Append("LOCATION:" + e.ELocation + "\r\n");
                        text.Append("DESCRIPTION:" + e.EDescription.Replace("\n", "\\n") + "\r\n");
                        text.Append("END:VEVENT\r\n");
                    }
                    text.Append("END:VCALENDAR\r\n");
                    File.WriteAllText(Path.Combine(folder, name + ".ics"), text.ToString());
                }
                ResultDataManager.Instance.AddSuccessCount(account.Event.Count);
            }
        }

        private void ExportCallLogs(DataCategory category, List<ECallLogModel> logs)
        {
            OnExportItemNameEvent(category.ToString());
            WriteTable(Path.Combine(GetExportPath(category), "CallLogs"), GetFormat(CSecondNodeKey.FileSaveFormat_Calllog, "html"), "Call logs",
                new[] { "Name", "Number", "Type", "Time", "Duration (s)" },
                logs.SelectMany(l => l.Records.Select(r => new[] { l.Name, r.PhoneNumber, r.Type.ToString(), r.CreateDateTime.ToString("yyyy-MM-dd HH:mm:ss"), r.Duration.ToString() })));
            ResultDataManager.Instance.AddSuccessCount(logs.Sum(p => p.Records.Count));
        }

        private void ExportChats(List<EMessageModel> models)
        {
            string format = GetFormat(CSecondNodeKey.FileSaveFormat_Message, "html");
            string folder = GetExportPath(DataCategory.Messages);
            foreach (var chat in models.SelectMany(p => p.SocialData.ChatCollection))
            {
                CheckThread();
                if (IsSkip)
                {
                    ResultDataManager.Instance.Record(TransmissionType.ChatExport, EnumTransferResult.Skipped, chat);
                    continue;
                }
                string name = CorrectStringTool.GetAttFileName(chat.ChatTitle);
                OnExportItemNameEvent(name);
                WriteTable(Path.Combine(folder, name), format, chat.ChatTitle, new[] { "Time", "From", "Text", "Attachment" },
                    chat.MsgList.Select(m => new[] { m.MsgDateStr, m.IsSend ? "Me" : chat.ChatTitle, m.MsgText, m.AttachUri }));
                ResultDataManager.Instance.AddSuccessCount(chat.MsgList.Count);
            }
        }

        private static string FormatTime(long milliseconds)
        {
            return DateTimeOffset.FromUnixTimeMilliseconds(milliseconds).LocalDateTime.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// Writes rows as pathWithoutExtension + ".html" (a table), ".xls" (tab-separated, which
        /// spreadsheets open) or ".csv".
        /// </summary>
        private static void WriteTable(string pathWithoutExtension, string format, string title, string[] header, IEnumerable<string[]> rows)
        {
            var text = new StringBuilder();
            if (format == "html")
            {
                Func<string, string> cell = p => WebUtility.HtmlEncode(p ?? "");
                text.Append($"<!DOCTYPE html>\r\n<html><head><meta charset=\"utf-8\"><title>{cell(title)}</title><style>{HtmlStyle.GetHtmlStyle()}</style></head><body>\r\n");
                text.Append($"<h1>{cell(title)}</h1><table>\r\n<tr>{string.Concat(header.Select(p => "<th>" + cell(p) + "</th>"))}</tr>\r\n");
                foreach (var row in rows)
                {
                    text.Append($"<tr>{string.Concat(row.Select(p => "<td>" + cell(p) + "</td>"))}</tr>\r\n");
                }
                text.Append("</table></body></html>\r\n");
            }
            else
            {
                bool xls = format == "xls";
                format = xls ? "xls" : "csv";
                Func<string, string> cell = p => xls ? (p ?? "").Replace('\t', ' ').Replace("\n", " ") : "\"" + (p ?? "").Replace("\"", "\"\"") + "\"";
                foreach (var row in new[] { header }.Concat(rows))
                {
                    text.Append(string.Join(xls ? "\t" : ",", row.Select(cell)) + "\r\n");
                }
            }
            File.WriteAllText(pathWithoutExtension + "." + format, text.ToString(), new UTF8Encoding(true));
        }
    }
}
