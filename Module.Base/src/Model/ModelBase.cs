using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;

namespace Module.Base.Model
{
    /// <summary>
    /// A bindable row of a list or tree that can be selected or checked.
    /// </summary>
    public class ModelBase : BindableBase
    {
        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        private bool? _isChecked = false;
        /// <summary>
        /// Checked, unchecked, or (null) partly checked; a change is raised by CheckChangedEvent.
        /// </summary>
        public virtual bool? IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (SetProperty(ref _isChecked, value))
                    CheckChangedEvent?.Invoke(new SelectionChagedArg { Data = this });
            }
        }

        public event Action<SelectionChagedArg> CheckChangedEvent;
    }

    /// <summary>
    /// The row whose check or selection changed.
    /// </summary>
    public class SelectionChagedArg
    {
        public ModelBase Data { get; set; }
    }

    /// <summary>
    /// How a dialog closed: OK or not, and the values it handed back.
    /// </summary>
    public class DialogWindowResult
    {
        public bool Result { get; set; }

        public IDialogParameters Parameters { get; set; }
    }
}
