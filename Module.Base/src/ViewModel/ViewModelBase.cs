using CommonServiceLocator;
using Module.Base.Model;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Project.Enums.Control;
using Project.Enums.Control.ConfirmWindow;
using Project.Events;
using Resource.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using Utilities.ThreadInvoke;

namespace Module.Base.ViewModel
{
    /// <summary>
    /// The base of every page and dialog view model: resources, events, dialogs and logging.
    /// </summary>
    public class ViewModelBase : BindableBase
    {
        /// <summary>
        /// The parameters for the next dialog opened, by name.
        /// </summary>
        private static readonly Dictionary<string, object> _dialogParameters = new Dictionary<string, object>();

        /// <summary>
        /// The module shown now (a NavigationName).
        /// </summary>
        public static string CurrentModuleName { get; set; }

        /// <summary>
        /// The sub-module of the data manager shown now (a NavigationName).
        /// </summary>
        public static string CurrentChildModuleName { get; set; }

        protected bool SetProperty<T>(ref T storage, T value, Action onChanged, [CallerMemberName] string propertyName = null)
        {
            if (!SetProperty(ref storage, value, propertyName))
                return false;
            onChanged?.Invoke();
            return true;
        }

        public string GetResourceValue(string key)
        {
            return ResourceManager.GetResourceValue(key);
        }

        public ImageSource GetImageSourceValue(string key)
        {
            return ResourceManager.GetImageSourceValue(key);
        }

        public Brush GetBrushValue(string key)
        {
            return ResourceManager.GetBrushValue(key);
        }

        public object GetResourceObject(string key)
        {
            return ResourceManager.GetResourceObject(key);
        }

        public T GetEvent<T>() where T : Prism.Events.EventBase, new()
        {
            return GetInstance<IEventAggregator>().GetEvent<T>();
        }

        public T GetInstance<T>()
        {
            return ServiceLocator.Current.GetInstance<T>();
        }

        /// <summary>
        /// Adds a parameter for the next dialog this program opens.
        /// </summary>
        public void AddDialogWindowParameter(DialogWindowParameter key, object value)
        {
            lock (_dialogParameters)
            {
                _dialogParameters[key.ToString()] = value;
            }
        }

        /// <summary>
        /// Opens the dialog name with the parameters added so far; true when it closed with OK. A
        /// dialog that is not modal gives false at once.
        /// </summary>
        public bool OpenDialogWindow(DialogWindowName name, string title = "", bool isModal = false)
        {
            return OpenDialogWindowNew(name, title, isModal).Result;
        }

        public DialogWindowResult OpenDialogWindowNew(DialogWindowName name, string title = "", bool isModal = false)
        {
            DialogParameters parameters = new DialogParameters();
            lock (_dialogParameters)
            {
                foreach (KeyValuePair<string, object> pair in _dialogParameters)
                    parameters.Add(pair.Key, pair.Value);
                _dialogParameters.Clear();
            }
            if (!string.IsNullOrEmpty(title))
                parameters.Add("title", title);
            return ShowDialog(name, parameters, isModal);
        }

        /// <summary>
        /// Opens the dialog name modally with the given parameters.
        /// </summary>
        public DialogWindowResult OpenDialogWindowNew(DialogWindowName name, IDialogParameters parameters)
        {
            return ShowDialog(name, parameters, true);
        }

        private DialogWindowResult ShowDialog(DialogWindowName name, IDialogParameters parameters, bool isModal)
        {
            DialogWindowResult result = new DialogWindowResult { Parameters = new DialogParameters() };
            FunctionInvoke.InvokeByMainThread(() =>
            {
                IDialogService service = GetInstance<IDialogService>();
                Action<IDialogResult> callback = r =>
                {
                    result.Result = r.Result == ButtonResult.OK;
                    result.Parameters = r.Parameters;
                };
                if (isModal)
                    service.ShowDialog(name.ToString(), parameters, callback);
                else
                    service.Show(name.ToString(), parameters, callback);
            });
            return result;
        }

        /// <summary>
        /// Asks the user to confirm content; true when the user confirms. Callable from any thread.
        /// </summary>
        public bool OpenConfirmationWindow(string content, ConfirmWindowButtonType type = ConfirmWindowButtonType.OK, string title = "", string okText = "", string cancelText = "")
        {
            MessageBoxButton buttons = type == ConfirmWindowButtonType.OK_Cancel ? MessageBoxButton.OKCancel
                : type == ConfirmWindowButtonType.YesNo ? MessageBoxButton.YesNo : MessageBoxButton.OK;
            MessageBoxResult answer = MessageBoxResult.None;
            FunctionInvoke.InvokeByMainThread(() => answer = MessageBox.Show(content, title, buttons));
            return answer == MessageBoxResult.OK || answer == MessageBoxResult.Yes;
        }

        public bool OpenConfirmationWindow(string content, string title, ConfirmWindowButtonType type = ConfirmWindowButtonType.OK)
        {
            return OpenConfirmationWindow(content, type, title);
        }

        /// <summary>
        /// Asks the shell to open the support window.
        /// </summary>
        public void OpenSupportDialogWindow(int supportType = 0, bool isFailed = false, string text = "")
        {
            GetEvent<EventOpenSupportWindow>().Publish(new OpenSupportWindowParameter { checkType = supportType, IsShowOlineSupport = isFailed, el = text });
        }

        public void WriteInfo(string message)
        {
            Trace.TraceInformation(GetType().Name + ": " + message);
        }

        public void WriteWarning(string message)
        {
            Trace.TraceWarning(GetType().Name + ": " + message);
        }
    }
}
