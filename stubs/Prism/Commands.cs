// Stand-in for the Prism library's commands (Prism.Commands.DelegateCommand).
using System;
using System.Windows.Input;

namespace Prism.Commands
{
    /// <summary>
    /// Runs its action with the command parameter, converted to T.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _executeMethod;

        public DelegateCommand(Action<T> executeMethod)
        {
            _executeMethod = executeMethod;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _executeMethod(parameter == null ? default : (T)parameter);
        }
    }

    /// <summary>
    /// Runs its action when executed; it can always execute.
    /// </summary>
    public class DelegateCommand : DelegateCommand<object>
    {
        public DelegateCommand(Action executeMethod)
            : base(parameter => executeMethod())
        {
        }
    }
}
