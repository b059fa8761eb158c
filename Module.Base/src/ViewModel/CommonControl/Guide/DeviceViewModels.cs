using Module.Base.Model;
using Module.Base.ViewModel.Module;
using Prism.Commands;
using Prism.Regions;
using Project.AndroidData.Connect;
using Project.Enums;
using Service.Android.Connection;
using Service.Apple;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using Utilities.ThreadInvoke;

namespace Module.Base.ViewModel.CommonControl.Guide
{
    /// <summary>
    /// The page shown while no phone is connected: it waits for one and hands it to OnDeviceConnected.
    /// </summary>
    public class DeviceNotConnectedViewModel : ModuleBase
    {
        private bool _showSIMCard;
        public bool ShowSIMCard
        {
            get { return _showSIMCard; }
            set { SetProperty(ref _showSIMCard, value); }
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            AndroidConnect.Instance.DeviceConnectedEvent += Instance_DeviceConnectedEvent;
            AdbDevice device = AndroidConnect.Instance.GetAllDevices().FirstOrDefault();
            if (device != null)
                Instance_DeviceConnectedEvent(device);
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            AndroidConnect.Instance.DeviceConnectedEvent -= Instance_DeviceConnectedEvent;
        }

        private void Instance_DeviceConnectedEvent(AdbDevice device)
        {
            AndroidConnect.Instance.DeviceConnectedEvent -= Instance_DeviceConnectedEvent;
            FunctionInvoke.InvokeByMainThread(() => OnDeviceConnected(device));
        }

        public virtual void OnDeviceConnected(AdbDevice device)
        {
        }
    }

    /// <summary>
    /// The page of the connected phone, with a Next button; a disconnect goes to OnDeviceDisconnect.
    /// </summary>
    public class DeviceConnectedViewModel : ModuleBase
    {
        protected AdbDevice _currentDevice;

        public DeviceConnectedViewModel()
        {
            CommandNext = new DelegateCommand(OnCommandNext);
        }

        public DelegateCommand CommandNext { get; }

        private ImageSource _deviceImg;
        public ImageSource DeviceImg
        {
            get { return _deviceImg; }
            set { SetProperty(ref _deviceImg, value); }
        }

        private string _deviceInfo;
        public string DeviceInfo
        {
            get { return _deviceInfo; }
            set { SetProperty(ref _deviceInfo, value); }
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            _currentDevice = AndroidConnect.Instance.GetDevice;
            AndroidConnect.Instance.DeviceDisconnectedEvent += Instance_DeviceDisconnectedEvent;
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            AndroidConnect.Instance.DeviceDisconnectedEvent -= Instance_DeviceDisconnectedEvent;
        }

        private void Instance_DeviceDisconnectedEvent(AdbDevice device)
        {
            if (_currentDevice != null && device.SerialNumber == _currentDevice.SerialNumber)
                FunctionInvoke.InvokeByMainThread(() => OnDeviceDisconnect(device));
        }

        public virtual void OnCommandNext()
        {
        }

        public virtual void OnDeviceDisconnect(AdbDevice device)
        {
        }
    }

    /// <summary>
    /// The page of a transfer between two phones: it lists the connected phones (the Android phones
    /// that allowed USB debugging, and the iPhones), the first is the source and the second the
    /// target, and Next goes on only when both are there.
    /// </summary>
    public abstract class DoubleDeviceNotConnectViewModel : ModuleBase
    {
        protected DoubleDeviceNotConnectViewModel()
        {
            CommandNext = new DelegateCommand(OnCommandNext);
        }

        public DelegateCommand CommandNext { get; }

        protected virtual string TitleKey
        {
            get { return "DoubleConnect_Title"; }
        }

        protected virtual string ButtonContentKey
        {
            get { return "Button_Transfer"; }
        }

        protected virtual EnumTransferType TransferType
        {
            get { return EnumTransferType.WhatsApp; }
        }

        public string Title
        {
            get { return GetResourceValue(TitleKey); }
        }

        public string ButtonContent
        {
            get { return GetResourceValue(ButtonContentKey); }
        }

        public ObservableCollection<DeviceModel> SourceAllDevice { get; } = new ObservableCollection<DeviceModel>();

        private DeviceModel _sourceSelectedDevice;
        public DeviceModel SourceSelectedDevice
        {
            get { return _sourceSelectedDevice; }
            set { SetProperty(ref _sourceSelectedDevice, value); }
        }

        private DeviceModel _targetSelectedDevice;
        public DeviceModel TargetSelectedDevice
        {
            get { return _targetSelectedDevice; }
            set { SetProperty(ref _targetSelectedDevice, value); }
        }

        public string SourceDeviceSerialNumber
        {
            get { return SourceSelectedDevice?.SerialNumber; }
        }

        public string TargetDeviceSerialNumber
        {
            get { return TargetSelectedDevice?.SerialNumber; }
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            RaisePropertyChanged(nameof(Title));
            RaisePropertyChanged(nameof(ButtonContent));
            AndroidConnect.Instance.DeviceConnectedEvent += OnDevicesChanged;
            AndroidConnect.Instance.DeviceDisconnectedEvent += OnDevicesChanged;
            OnDevicesChanged(null);
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            AndroidConnect.Instance.DeviceConnectedEvent -= OnDevicesChanged;
            AndroidConnect.Instance.DeviceDisconnectedEvent -= OnDevicesChanged;
        }

        private void OnDevicesChanged(AdbDevice changed)
        {
            FunctionInvoke.InvokeByMainThread(() =>
            {
                SourceAllDevice.Clear();
                foreach (AdbDevice device in AndroidConnect.Instance.GetAllDevices().Where(d => d.Status == DeviceStatus.Driver))
                    SourceAllDevice.Add(new DeviceModel(device));
                foreach (AppleDevice device in AppleDeviceManager.Instance.GetAllDevices())
                    SourceAllDevice.Add(new DeviceModel(device));
                SourceSelectedDevice = SourceAllDevice.FirstOrDefault();
                TargetSelectedDevice = SourceAllDevice.Skip(1).FirstOrDefault();
            });
        }

        private void OnCommandNext()
        {
            if (SourceSelectedDevice == null || TargetSelectedDevice == null)
            {
                OpenConfirmationWindow(GetResourceValue("DoubleConnect_NotConnect_Tip"));
                return;
            }
            OnNext();
        }

        protected virtual void OnNext()
        {
        }
    }
}
