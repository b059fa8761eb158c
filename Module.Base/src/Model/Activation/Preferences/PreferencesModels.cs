using CommonServiceLocator;
using Prism.Commands;
using Service.DllResSvrLibrary;
using Service.DllResSvrLibrary.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities.EncryptAndDecrypt;

namespace Module.Base.Model.Activation.Preferences
{
    /// <summary>
    /// A licensed feature in the preferences: its order, expiry and use, with a lock button that binds
    /// the feature of its order to this computer.
    /// </summary>
    public class FeatureModel : ModelBase
    {
        public FeatureModel()
        {
            LockCommand = new DelegateCommand(OnLock);
        }

        public DelegateCommand LockCommand { get; }

        /// <summary>
        /// Raised with true after the lock bound the feature, so the lists are read again.
        /// </summary>
        public event Action<bool> RefreshView;

        public string orderID { get; set; }

        public string email { get; set; }

        /// <summary>
        /// The feature code (35-00x).
        /// </summary>
        public string NameCode { get; set; }

        public int ProductID { get; set; }

        private bool _lockVisibility;
        public bool LockVisibility
        {
            get { return _lockVisibility; }
            set { SetProperty(ref _lockVisibility, value); }
        }

        private string _time;
        public string Time
        {
            get { return _time; }
            set { SetProperty(ref _time, value); }
        }

        private string _detailLimited;
        public string DetailLimited
        {
            get { return _detailLimited; }
            set { SetProperty(ref _detailLimited, value); }
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public bool IsToolkit { get; set; }

        public List<string> FeatureList { get; set; }

        public OrderModel Order { get; set; }

        /// <summary>
        /// True when another order bound on this computer covers the feature too.
        /// </summary>
        public bool isExistOther { get; set; }

        public bool IsLastItem { get; set; }

        /// <summary>
        /// Binds this feature of the order to this computer through the licence server.
        /// </summary>
        private void OnLock()
        {
            IRegisterService service = ServiceLocator.Current.GetInstance<IRegisterService>();
            List<int> productIds = new List<int> { ProductID };
            List<ProductConifginfo> result = service.BindFeature(email.AESDecrypt(), orderID.AESDecrypt(), ref productIds);
            bool bound = result != null && result.Any(p => string.IsNullOrEmpty(p.Limit));
            if (bound)
                service.SyncRegisterInfo();
            RefreshView?.Invoke(bound);
        }
    }

    /// <summary>
    /// An order in the preferences, with its features and its sign-out button.
    /// </summary>
    public class OrderModel : ModelBase
    {
        public int ProductionID { get; set; }

        public string OrderID { get; set; }

        public string Email { get; set; }

        public DelegateCommand<object> SignOutCommand { get; set; }

        public bool IsFeatrue { get; set; }

        public bool IsFullOrder { get; set; }

        public List<FeatureModel> Features { get; } = new List<FeatureModel>();

        private bool _isPopupOpen;
        public bool IsPopupOpen
        {
            get { return _isPopupOpen; }
            set { SetProperty(ref _isPopupOpen, value); }
        }

        public bool IsLastItem { get; set; }
    }
}
