using Core.Tracing;
using Core.Tracing.Enum;
using Module.Base.ViewModel.CommonControl;
using Module.Base.Model.Parameter.Navigate;
using Module.Base.ViewModel.Module;
using System;
using System.Linq;

namespace Module.Base.Model.Parameter
{
    /// <summary>
    /// The state the pages of one module run share: the navigation bar, the licence feature of the
    /// module, the result of its task, and its analytics category.
    /// </summary>
    public class ModuleParameterBase
    {
        public NavigationBarViewModel NavigationBarVM { get; set; }

        public EventCategory TrackingEventCategory { get; set; }

        /// <summary>
        /// The licence feature code (35-00x) the module's paid steps need.
        /// </summary>
        public string Feature { get; set; }

        public bool IsTransferSuccess { get; set; }

        public bool IsTransferSkiped { get; set; }

        public bool IsHomeToUnConnectView { get; set; }

        public ExtendParameter ExtendParameter { get; set; }

        /// <summary>
        /// The page of the module shown now.
        /// </summary>
        public ModuleBase CurrentPage { get; set; }

        /// <summary>
        /// Asked before going home; any handler may refuse.
        /// </summary>
        public event Func<bool> RequestCanGoHomeEvent;

        /// <summary>
        /// True when every handler of RequestCanGoHomeEvent lets the module go home.
        /// </summary>
        public bool OnRequestCanGoHomeEvent()
        {
            Func<bool> handlers = RequestCanGoHomeEvent;
            if (handlers == null)
                return true;
            return handlers.GetInvocationList().Cast<Func<bool>>().Select(h => h()).ToList().All(r => r);
        }

        /// <summary>
        /// The back button of the module: handed to the page shown now.
        /// </summary>
        public void OnGoBackEvent()
        {
            CurrentPage?.OnGoBackEvent();
        }

        public void SubmitAction(EventAction action, params object[] args)
        {
            SubmitAction(TrackingEventCategory, action, TrackingLableType.None, args);
        }

        public void SubmitAction(EventAction action, TrackingLableType label, params object[] args)
        {
            SubmitAction(TrackingEventCategory, action, label, args);
        }

        public void SubmitAction(EventCategory category, EventAction action, TrackingLableType label, params object[] args)
        {
            TracingUserAction.Instance.SubmitAction(category, action, FormatLabel(label, args));
        }

        /// <summary>
        /// The label text: the values after the name of the label type ("Brand: Samsung; Click").
        /// </summary>
        private static string FormatLabel(TrackingLableType label, object[] args)
        {
            string values = string.Join("; ", args ?? new object[0]);
            return label == TrackingLableType.None ? values : label + ": " + values;
        }
    }

    /// <summary>
    /// The kind of an analytics label; its name heads the label text.
    /// </summary>
    public enum TrackingLableType
    {
        None,
        By,
        ByWay,
        ByType,
        Way,
        Type,
        Brand,
        DeviceBrandName,
        RepairBrand,
        Repair_DownloadRom,
        Repair_FlashRom,
        RepairSamfw,
        PowerOnInfo,
        Common,
        Share,
        DS_Auto_Start,
        SDCard_Next_Click,
        Data_To_PC_SIM,
        Data_To_PC_SIM_Complete,
        Tran_Image_ES,
        Complete_Close,
        Extract,
        ExtractProcess,
        Extracted_file_click,
        Android_Downloadrom,
        Android_Download_Success,
        WhatsAppRecover
    }
}
