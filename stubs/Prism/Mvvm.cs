// Stand-in for the Prism library's MVVM helpers (Prism.Mvvm): BindableBase and the view-to-view-model
// map that navigation and dialogs use.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Which view model belongs to which registered name: set when a view is registered for
    /// navigation or as a dialog, read when the view is created. One view serves several names
    /// (the shared transmission and completion pages), each with its own view model.
    /// </summary>
    public static class ViewModelLocationProvider
    {
        private static readonly Dictionary<string, Type> _viewModels = new Dictionary<string, Type>();

        public static void Register<TViewModel>(string name)
        {
            lock (_viewModels)
            {
                _viewModels[name] = typeof(TViewModel);
            }
        }

        internal static Type GetViewModelType(string name)
        {
            lock (_viewModels)
            {
                return _viewModels.TryGetValue(name, out Type viewModelType) ? viewModelType : null;
            }
        }
    }
}
