// Stand-in for parts of Prism whose namespaces the app imports (Prism.Commands, Prism.AppModel,
// Prism.Services.Dialogs): no build of Prism is served here. Only these small types are given.
using System;
using System.Windows.Input;

namespace Prism.Commands
{
    public class DelegateCommand : ICommand
    {
        readonly Action _execute;
        readonly Func<bool> _canExecute;

        public DelegateCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _canExecute?.Invoke() ?? true;

        public void Execute(object parameter) => _execute();

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}

namespace Prism.AppModel
{
    /// <summary>
    /// Called on a page built by navigation, and on its view model, when the page appears and
    /// disappears.
    /// </summary>
    public interface IPageLifecycleAware
    {
        void OnAppearing();
        void OnDisappearing();
    }
}

namespace Prism.Services.Dialogs
{
    public enum ButtonResult
    {
        None,
        Cancel,
        No,
        Ok,
        Yes
    }
}
