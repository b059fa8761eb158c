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
    /// Which view model belongs to which view: set when a view is registered for navigation or as a
    /// dialog, read when the view is created.
    /// </summary>
    public static class ViewModelLocationProvider
    {
        private static readonly Dictionary<Type, Type> _viewModels = new Dictionary<Type, Type>();

        public static void Register<TView, TViewModel>()
        {
            lock (_viewModels)
            {
                _viewModels[typeof(TView)] = typeof(TViewModel);
            }
        }

        internal static Type GetViewModelType(Type viewType)
        {
            lock (_viewModels)
            {
                return _viewModels.TryGetValue(viewType, out Type viewModelType) ? viewModelType : null;
            }
        }
    }
}
