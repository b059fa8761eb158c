// Stand-in for the Prism library's dialog service (Prism.Services.Dialogs): a dialog is a registered
// view shown in a host window, driven by its IDialogAware view model.
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Prism.Services.Dialogs
{
    public enum ButtonResult
    {
        None = 0,
        OK = 1,
        Cancel = 2
    }

    public interface IDialogParameters
    {
        void Add(string key, object value);

        T GetValue<T>(string key);
    }

    public class DialogParameters : IDialogParameters
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void Add(string key, object value)
        {
            _values.Add(key, value);
        }

        /// <summary>
        /// The value stored under key, or default(T) when there is none.
        /// </summary>
        public T GetValue<T>(string key)
        {
            return _values.TryGetValue(key, out object value) && value is T typed ? typed : default;
        }
    }

    public interface IDialogResult
    {
        ButtonResult Result { get; }

        IDialogParameters Parameters { get; }
    }

    public class DialogResult : IDialogResult
    {
        public DialogResult(ButtonResult result)
            : this(result, new DialogParameters())
        {
        }

        public DialogResult(ButtonResult result, IDialogParameters parameters)
        {
            Result = result;
            Parameters = parameters;
        }

        public ButtonResult Result { get; }

        public IDialogParameters Parameters { get; }
    }

    public interface IDialogAware
    {
        event Action<IDialogResult> RequestClose;

        bool CanCloseDialog();

        void OnDialogClosed();

        void OnDialogOpened(IDialogParameters parameters);
    }

    public interface IDialogService
    {
        void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback);

        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);
    }

    public class DialogService : IDialogService
    {
        private readonly IContainerProvider _container;

        public DialogService(IContainerExtension container)
        {
            _container = container;
        }

        public void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            CreateDialogWindow(name, parameters, callback).Show();
        }

        /// <summary>
        /// Shows the dialog modally; the callback has run when this returns.
        /// </summary>
        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            CreateDialogWindow(name, parameters, callback).ShowDialog();
        }

        private Window CreateDialogWindow(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            FrameworkElement view = (FrameworkElement)_container.Resolve(typeof(object), name);
            IDialogAware viewModel = (IDialogAware)_container.Resolve(ViewModelLocationProvider.GetViewModelType(name));
            view.DataContext = viewModel;

            Window window = new Window
            {
                Content = view,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize
            };
            if (Application.Current.MainWindow != null && Application.Current.MainWindow.IsVisible)
                window.Owner = Application.Current.MainWindow;

            IDialogResult result = null;
            Action<IDialogResult> requestClose = r =>
            {
                result = r;
                window.Close();
            };
            CancelEventHandler closing = (s, e) => e.Cancel = !viewModel.CanCloseDialog();
            viewModel.RequestClose += requestClose;
            window.Closing += closing;
            window.Closed += (s, e) =>
            {
                window.Closing -= closing;
                viewModel.RequestClose -= requestClose;
                viewModel.OnDialogClosed();
                callback?.Invoke(result ?? new DialogResult(ButtonResult.None));
            };
            viewModel.OnDialogOpened(parameters ?? new DialogParameters());
            return window;
        }
    }
}
