using Core.Tracing;
using Module.Base.Enums;
using Project.Enums.Control;
using Prism.Commands;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Utilities.ThreadInvoke;

namespace Module.Base.ViewModel.DialogWindow
{
    /// <summary>
    /// The base of every dialog's view model: its parameters, its close button and closing it with a result.
    /// </summary>
    public class DialogWindowBase : ViewModelBase, IDialogAware
    {
        public DialogWindowBase()
        {
            CommandClose = new DelegateCommand(() => CloseDialog(false));
        }

        public event Action<IDialogResult> RequestClose;

        /// <summary>
        /// The title-bar close button.
        /// </summary>
        public DelegateCommand CommandClose { get; }

        private Brush _closeButtonColor;
        public Brush CloseButtonColor
        {
            get { return _closeButtonColor; }
            set { SetProperty(ref _closeButtonColor, value); }
        }

        private Brush _closeButtonHoverColor;
        public Brush CloseButtonHoverColor
        {
            get { return _closeButtonHoverColor; }
            set { SetProperty(ref _closeButtonHoverColor, value); }
        }

        private Brush _closeButtonPressColor;
        public Brush CloseButtonPressColor
        {
            get { return _closeButtonPressColor; }
            set { SetProperty(ref _closeButtonPressColor, value); }
        }

        private Visibility _isShowTitle = Visibility.Visible;
        public Visibility IsShowTitle
        {
            get { return _isShowTitle; }
            set { SetProperty(ref _isShowTitle, value); }
        }

        public virtual void DialogOpened(IDialogParameters parameters)
        {
        }

        public virtual void DialogClosed()
        {
        }

        public virtual bool CanClose()
        {
            return true;
        }

        bool IDialogAware.CanCloseDialog()
        {
            return CanClose();
        }

        void IDialogAware.OnDialogClosed()
        {
            DialogClosed();
        }

        void IDialogAware.OnDialogOpened(IDialogParameters parameters)
        {
            DialogOpened(parameters);
        }

        /// <summary>
        /// Closes the dialog, OK when result is true; value is handed back under the name of its type.
        /// Callable from any thread (a phone's disconnection closes some dialogs).
        /// </summary>
        public void CloseDialog(bool result, object value = null)
        {
            DialogParameters parameters = new DialogParameters();
            if (value != null)
                parameters.Add(value.GetType().Name, value);
            FunctionInvoke.InvokeByMainThread(() => RequestClose?.Invoke(new DialogResult(result ? ButtonResult.OK : ButtonResult.Cancel, parameters)));
        }

        public T GetDialogParameterValue<T>(IDialogParameters parameters, DialogWindowParameter key)
        {
            return parameters.GetValue<T>(key.ToString());
        }

        /// <summary>
        /// Names the module the dialog was opened from, for the analytics events that follow.
        /// </summary>
        public void SetTracingDevice()
        {
            TracingUserAction.CD8 = CurrentModuleName;
        }
    }

    /// <summary>
    /// A dialog of brand tiles: a click on one hands it to OnBrandClick.
    /// </summary>
    public abstract class SelcetDeviceBrandViewModelBase : DialogWindowBase
    {
        protected SelcetDeviceBrandViewModelBase()
        {
            BrandClickCommand = new DelegateCommand<DeviceBrandModel>(OnBrandClick);
        }

        private List<DeviceBrandModel> _deviceBrands;
        public List<DeviceBrandModel> DeviceBrands
        {
            get { return _deviceBrands; }
            set { SetProperty(ref _deviceBrands, value); }
        }

        public DelegateCommand<DeviceBrandModel> BrandClickCommand { get; }

        public override void DialogOpened(IDialogParameters parameters)
        {
            DeviceBrands = OnCreateDeviceBrand();
        }

        public abstract List<DeviceBrandModel> OnCreateDeviceBrand();

        public abstract void OnBrandClick(DeviceBrandModel model);
    }

    /// <summary>
    /// A brand tile.
    /// </summary>
    public class DeviceBrandModel
    {
        public BrandEnum BrandType { get; set; }

        public ImageSource BrandImage { get; set; }
    }
}
