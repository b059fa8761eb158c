/*
 * Converts call-history records between three shapes: CallHistoryDALModel records,
 * CallHistoryModel records and SELLEVEXCallContact entries with nested History items. For device
 * export, CallHistoryModel items are first mapped to DAL records, then all DAL records are grouped
 * by Address into one contact each, with calling flags written as string HType codes. For computer
 * export, contacts and DAL records become ECallLogModel entries, contact HType codes are read back
 * through MatchCallLogType, and DAL records whose name matches an earlier entry are merged into
 * it. No state is kept between calls.
 */
namespace Service.Export.ExportService.Android.DataConvert
{
    using System.Collections.Generic;

    using Service.Export.Enums;
    using Service.Export.Model;
    using System.Linq;
    using DB.AndroidDataBase.Model.InfomationModel;

    using Utilities.Converts;
    using Resource.Utilities;
    using Utilities.Extensions;
    using SqliteDAO.Model;
    using CallingFlags = DB.AndroidDataBase.Model.InfomationModel.CallingFlags;
    using SELLEVEXCallContact = Service.Export.ExportService.Android.IMBCallContact;


    internal class ConvertCallLog : ConvertBase
    {
        /// <summary>
        /// Accepts a mixed list; items of any other type are dropped without error. Ready
        /// SELLEVEXCallContact items come first in the result, followed by the converted DAL
        /// records.
        /// </summary>
        internal override List<object>ConvertToExportToDeviceModel(List<object>list)
        {
            // Collects ready contacts as they appear, while DAL records are buffered so they can
            // be grouped together after the loop.
            var calllog = new List<SELLEVEXCallContact>();
            var callLogModelList = new List<CallHistoryDALModel>();
            foreach (var item in list)
            {
                var model = item as CallHistoryDALModel;
                if (model != null)
                {
                    callLogModelList.Add(model);
                }
                else
                {
                    // CallHistoryModel items are turned into DAL records here, so they are grouped
                    // with the other DAL records by address.
                    var iphoneModel = item as CallHistoryModel;
                    if (iphoneModel != null)
                    {
                        callLogModelList.Add(ConvertToCallLog(iphoneModel));
                    }
                    else
                    {
                        var android2iphoneModel = item as SELLEVEXCallContact;
                        if (android2iphoneModel != null)
                        {
                            calllog.Add(android2iphoneModel);
                        }
                    }
                }
            }
            // Grouping runs once over all buffered records, so records with one address end up in
            // a single contact even if they were far apart in the input.
            calllog.AddRange(ConvertToCallLog(callLogModelList));
            // OfType<object> only upcasts each contact to fit the base-class return type.
            return calllog.OfType<object>().ToList();
        }

        private List<SELLEVEXCallContact> ConvertToCallLog(List<CallHistoryDALModel>list)
        {
            var newList = new List<SELLEVEXCallContact>();
            // GroupBy keeps the order in which each address first appears. Example: addresses A,
            // B, A give two contacts, A holding two History items in input order, then B with one.
            foreach (var item in list.GroupBy(p=>p.Address))
            {
                // Records whose Address is null or empty are dropped and produce no contact.
                if (!string.IsNullOrEmpty(item.Key))
                {
                    // Only CcPhoneNumber is set; CcName stays unset, so the computer-export path
                    // later falls back to the resource text for these contacts.
                    var calllog = new SELLEVEXCallContact {CcPhoneNumber = item.Key};
                    newList.Add(calllog);
                    item.ToList().ForEach(p =>
                    {
                        var history = new SELLEVEXCallContact.Types.History
                        {
                            HPhoneNumber = p.Address,
                            HDuration = p.Duration,
                            HDate = p.Date,
                            HDateTimeString = p.Date.ConvertDateTimeAuto(1970).ToString("MM-dd-yyyy HH:mm:ss")
                        };
                        // Codes written here are read back by MatchCallLogType: IncomingMissed
                        // gives "3", Incoming "1", Outgoing and RefusedList both "2", Rejected
                        // "4". Any other flag leaves HType unset.
                        switch (p.CallingType)
                        {
                            case CallingFlags.IncomingMissed:
                                history.HType = "3";
                                break;
                            case CallingFlags.Incoming:
                                history.HType = "1";
                                break;
                            case CallingFlags.Outgoing:
                                history.HType = "2";
                                break;
                            case CallingFlags.RefusedList:
                                history.HType = "2";
                                break;
                            case CallingFlags.Rejected:
                                history.HType = "4";
                                break;
                        }
                        calllog.History.Add(history);
                    });
                }
            }
            return newList;
        }

        private CallHistoryDALModel ConvertToCallLog(CallHistoryModel model)
        {
            var newModel = new CallHistoryDALModel
            {
                Address = model.Address,
                Duration = model.Duration,
                Date = model.Date
            };
            // Only four flags are mapped; any other value leaves CallingType at the initial value
            // of a new CallHistoryDALModel.
            switch (model.CallingType)
            {
                case SqliteDAO.Model.CallingFlags.IncomingMissed:
                    newModel.CallingType = CallingFlags.IncomingMissed;
                    break;
                case SqliteDAO.Model.CallingFlags.Incoming:
                    newModel.CallingType = CallingFlags.Incoming;
                    break;
                case SqliteDAO.Model.CallingFlags.Outgoing:
                    newModel.CallingType = CallingFlags.Outgoing;
                    break;
                case SqliteDAO.Model.CallingFlags.RefusedList:
                    newModel.CallingType = CallingFlags.RefusedList;
                    break;
            }
            return newModel;
        }

        /// <summary>
        /// Converts to the computer export form. DAL records are merged into an earlier entry whose
        /// Name matches exactly; SELLEVEXCallContact items are always added as a new entry.
        /// </summary>
        internal override List<object> ConvertToExportToPCModel(List<object> list)
        {
            // One list holds entries from both input kinds, so a DAL record can also merge into an
            // entry built from a contact with the same name.
            var callLogModelList = new List<ECallLogModel>();
            foreach (var item in list)
            {
                var model = item as SELLEVEXCallContact;
                if (model != null)
                {
                    callLogModelList.Add(this.ConvertToPCModel(model));
                }
                else
                {
                    var android2iphoneModel = item as CallHistoryDALModel;
                    if (android2iphoneModel != null)
                    {
                        var androidLogModel = ConvertToPCModel(android2iphoneModel);
                        // Matching is exact and case-sensitive on the display name, not on the
                        // phone number; two numbers that resolve to the same name share one entry.
                        var sameLog = callLogModelList.FirstOrDefault(p => p.Name.Equals(androidLogModel.Name));
                        if (sameLog != null)
                        {
                            sameLog.Records.AddRange(androidLogModel.Records);
                        }
                        else
                        {
                            callLogModelList.Add(androidLogModel);
                        }
                    }
                }
            }
            return callLogModelList.OfType<object>().ToList();
        }

        private ECallLogModel ConvertToPCModel(SELLEVEXCallContact contact)
        {
            var model = new ECallLogModel();
            var name = contact.CcName;
            // A contact without a name gets the localized fallback text, so every entry has a
            // non-empty Name for the later match in ConvertToExportToPCModel.
            if(name.IsNullOrEmpty())
            {
                name = ResourceManager.GetResourceValue("CallHistoryTxTRecovery_Item");
            }
            model.Name = name;

            // Without History the entry is kept but has no records.
            if (contact.History != null)
            {
                contact.History.ToList().ForEach(p =>
                {
                    var record = new ECallHistory
                    {
                        Duration = (uint)p.HDuration
                    };

                    // CreateDateTime is set only for positive HDate values; zero or negative dates
                    // leave it at its default.
                    if (p.HDate > 0)
                    {
                        record.CreateDateTime = p.HDate.ConvertDateTimeAuto(1970);
                    }
                    record.PhoneNumber = p.HPhoneNumber;
                    record.Type = MatchCallLogType(p.HType);
                    model.Records.Add(record);
                });
            }
            return model;
        }

        private ECallLogModel ConvertToPCModel(CallHistoryDALModel contact)
        {
            var model = new ECallLogModel();
            // GetAvailableName receives Name before Address, so the contact name is preferred and
            // the address is used when the name cannot be used.
            var name = GetAvailableName(new string[] { contact.Name, contact.Address });
            if (name.IsNullOrEmpty())
            {
                name = ResourceManager.GetResourceValue("CallHistoryTxTRecovery_Item");
            }
            model.Name = name;

            // A DAL record always yields exactly one record, and its date is converted without the
            // positive-date check used for contacts.
            model.Records.Add(new ECallHistory
            {
                PhoneNumber = contact.Address,
                Duration = (uint)contact.Duration,
                CreateDateTime = contact.Date.ConvertDateTimeAuto(1970),
                Type = contact.CallingType == CallingFlags.Incoming ? ECallLogType.InComing : contact.CallingType == CallingFlags.Outgoing ? ECallLogType.OutGoing : contact.CallingType == CallingFlags.IncomingMissed ? ECallLogType.InComing_Missed : ECallLogType.InComing_Refused
            });
            return model;
        }

        /// <summary>
        /// Decodes the HType strings written during device conversion; "5" is also accepted,
        /// although that conversion never writes it.
        /// </summary>
        private ECallLogType MatchCallLogType(string hType)
        {
            // Null, unset or unrecognized codes match no case and return Unknown.
            var type = ECallLogType.Unknown;

            switch (hType)
            {
                case "1":
                    type = ECallLogType.InComing;
                    break;
                case "2":
                    type = ECallLogType.OutGoing;
                    break;
                case "3":
                    type = ECallLogType.InComing_Missed;
                    break;
                case "4":
                    type = ECallLogType.InComing_Refused;
                    break;
                case "5":
                    type = ECallLogType.OutGoing_Refused;
                    break;
            }

            return type;
        }
    }
}
