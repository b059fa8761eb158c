using CommonServiceLocator;
using Core.AndroidSupport.AdbTool;
using Module.Base.Activity.Enum;
using Module.Base.Activity.Model;
using Module.Base.Activity.Utilities;
using Module.Base.Model.Parameter;
using Module.Base.Utilities;
using Prism.Regions;
using Project.Enums.Control;
using Service.DllResSvrLibrary;
using Service.DllResSvrLibrary.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities.ThreadInvoke;

namespace Module.Base.ViewModel.Module
{
    /// <summary>
    /// A page of a module region: the shared module parameter, navigation with parameters, going
    /// back, and the licence gate of the paid steps.
    /// </summary>
    public class ModuleBase : ViewModelBase, INavigationAware
    {
        /// <summary>
        /// The parameters handed from page to page, newest first under each key; a value stays until
        /// one of the same type replaces it (the guide and its step page share a key).
        /// </summary>
        private static readonly Dictionary<NavigationParameter, List<object>> _navigateParameters = new Dictionary<NavigationParameter, List<object>>();

        /// <summary>
        /// The views shown so far, in order, with their regions; OnBack steps back through them.
        /// </summary>
        private static readonly List<KeyValuePair<string, string>> _history = new List<KeyValuePair<string, string>>();

        private static bool _isCallRunning;

        /// <summary>
        /// The region this page was shown in, and the name it was shown under.
        /// </summary>
        private string _regionName;

        private string _viewName;

        public ModuleParameterBase ModuleParameter { get; set; }

        /// <summary>
        /// True while a call guarded by it runs: a second click is then ignored. Reading it claims the
        /// guard for a short moment.
        /// </summary>
        public bool IsCurrentMethodCallInvalid
        {
            get
            {
                if (_isCallRunning)
                    return true;
                _isCallRunning = true;
                System.Threading.Tasks.Task.Delay(500).ContinueWith(t => _isCallRunning = false);
                return false;
            }
        }

        public virtual void OnNavigatedTo(NavigationContext navigationContext)
        {
            lock (_history)
            {
                int shown = _history.FindLastIndex(h => h.Value == navigationContext?.Uri.OriginalString);
                if (shown >= 0)
                {
                    _regionName = _history[shown].Key;
                    _viewName = _history[shown].Value;
                }
            }
            ModuleParameterBase parameter = GetNavigateParameterValue<ModuleParameterBase>(NavigationParameter.RegionHost);
            if (parameter != null)
                ModuleParameter = parameter;
            if (ModuleParameter != null)
                ModuleParameter.CurrentPage = this;
        }

        public virtual void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public virtual bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// The back button: goes back to the view shown before.
        /// </summary>
        public virtual void OnGoBackEvent()
        {
            OnBack();
        }

        /// <summary>
        /// Shows again the view shown before the last one of regionName (of this page's region when
        /// regionName is empty). A page that has itself asked for the view before it (the
        /// download-mode guide does) has been left by that request: the history forgets the page and
        /// the request, and nothing more is shown.
        /// </summary>
        public void OnBack(string regionName = "")
        {
            KeyValuePair<string, string> previous;
            if (string.IsNullOrEmpty(regionName))
                regionName = _regionName;
            lock (_history)
            {
                int last = _history.FindLastIndex(h => string.IsNullOrEmpty(regionName) || h.Key == regionName);
                if (last < 0)
                    return;
                string region = _history[last].Key;
                int shown = _history.FindLastIndex(h => h.Key == region && h.Value == _viewName);
                if (shown >= 0 && shown < last)
                {
                    _history.RemoveAt(last);
                    _history.RemoveAt(shown);
                    return;
                }
                _history.RemoveAt(last);
                int before = _history.FindLastIndex(h => h.Key == region);
                if (before < 0)
                    return;
                previous = _history[before];
                _history.RemoveAt(before);
            }
            RequestNavigate(previous.Key, previous.Value);
        }

        /// <summary>
        /// Shows viewName in regionName, with the parameters added so far. Callable from any thread.
        /// </summary>
        public void RequestNavigate(string regionName, string viewName)
        {
            lock (_history)
            {
                _history.Add(new KeyValuePair<string, string>(regionName, viewName));
            }
            FunctionInvoke.InvokeByMainThread(() => GetInstance<IRegionManager>().RequestNavigate(regionName, viewName));
        }

        public void AddNavigateParameter(NavigationParameter key, object value)
        {
            lock (_navigateParameters)
            {
                if (!_navigateParameters.TryGetValue(key, out List<object> values))
                    _navigateParameters[key] = values = new List<object>();
                values.RemoveAll(v => v == null || value == null || v.GetType() == value.GetType());
                values.Insert(0, value);
            }
        }

        public T GetNavigateParameterValue<T>(NavigationParameter key)
        {
            lock (_navigateParameters)
            {
                return _navigateParameters.TryGetValue(key, out List<object> values) ? values.OfType<T>().FirstOrDefault() : default;
            }
        }

        /// <summary>
        /// The licence gate of a paid step: true when the local licence store holds an active product
        /// (granted by the licence server, not expired, not over its limit) for the feature of the
        /// step. Otherwise it opens the limit dialog for that feature and returns false.
        /// </summary>
        public bool CheckIsRegisted(PageType page, string deviceSerial = "", bool showLimit = true, bool isOverCount = true)
        {
            string feature = GetFeatureCode(page);
            List<CurrentExpiredFeature> products = ServiceLocator.Current.GetInstance<IRegisterService>().GetAllProduct();
            if (products != null && products.Any(p => p.FeatureName == feature && string.IsNullOrEmpty(p.LimitStr) && !IsExpired(p.ExpiredTime)))
                return true;
            if (showLimit)
            {
                AddDialogWindowParameter(DialogWindowParameter.LimitPageMode, new LimitPageMode
                {
                    FromPage = page,
                    OpenFrom = OpenFrom.Page,
                    FunctionModel = FeatureNameTool.GetModelFromCode(feature),
                    IsOverCount = isOverCount
                });
                OpenDialogWindow(DialogWindowName.MainLimit, "", true);
            }
            return false;
        }

        /// <summary>
        /// True when the product's expiry ("-1" or empty: none) is a date already past, or no date.
        /// </summary>
        private static bool IsExpired(string expiredTime)
        {
            if (expiredTime == "-1" || string.IsNullOrEmpty(expiredTime))
                return false;
            return !DateTime.TryParse(expiredTime, out DateTime time) || time < DateTime.Now;
        }

        /// <summary>
        /// The feature code (35-00x) a step needs: the module's own, or else the one of its page.
        /// </summary>
        private string GetFeatureCode(PageType page)
        {
            if (ModuleParameter != null && !string.IsNullOrEmpty(ModuleParameter.Feature))
                return ModuleParameter.Feature;
            switch (page)
            {
                case PageType.Repair_Erase_Android:
                case PageType.Login_To_Repair:
                    return "35-002";
                case PageType.Extract:
                case PageType.RecoverDevice:
                    return "35-004";
                case PageType.DataClone:
                case PageType.WhatsAppToiOSDevice:
                    return "35-008";
                default:
                    return "35-005";
            }
        }

        /// <summary>
        /// True when exactly one phone is connected over ADB, in any state (a Xiaomi phone may be in
        /// sideload mode); otherwise shows a tip and gives false.
        /// </summary>
        public bool CheckIsConnectedSignleAdbDevice()
        {
            int count = AdbHelper.GetDevices().Count;
            if (count == 1)
                return true;
            OpenConfirmationWindow(GetResourceValue(count == 0 ? "Fix_System_Xiaomi_NotDevice_Tip" : "Fix_System_Xiaomi_MoreDevice_Tip"));
            return false;
        }
    }
}
