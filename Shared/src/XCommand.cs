using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Shared
{
    /// <summary>
    /// Command over a plain or async action, with or without the command parameter. Plain actions
    /// run to the end inside Execute; async ones run like event handlers and Execute returns at
    /// their first await.
    /// </summary>
    public class XCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, Task> _executeAsync;
        private readonly Func<bool> _canExecute;

        public XCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = parameter => execute();
            _canExecute = canExecute;
        }

        public XCommand(Action<object> execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public XCommand(Func<Task> execute, Func<bool> canExecute = null)
        {
            _executeAsync = parameter => execute();
            _canExecute = canExecute;
        }

        public XCommand(Func<object, Task> execute, Func<bool> canExecute = null)
        {
            _executeAsync = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// No caller changes what canExecute answers, so there is nothing to announce.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return;
            }

            if (_execute != null)
            {
                _execute(parameter);
            }
            else
            {
                ExecuteAsync(parameter);
            }
        }

        private async void ExecuteAsync(object parameter)
        {
            await _executeAsync(parameter);
        }
    }
}
