/*
 * Backs a popup that displays a loyalty code and signals its closing through a
 * TaskCompletionSource supplied by the code that opened it.
 */
namespace Orders.ViewModels
{
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Shared;
    using UXDivers.Grial;
    using Rg.Plugins.Popup.Services;

    public class LoyaltyCodeViewModel : ViewModelBase
    {
        private readonly TaskCompletionSource<bool> _tsc;

        public LoyaltyCodeViewModel(
            TaskCompletionSource<bool> tsc)
        {
            _tsc = tsc;
            DoneCommand = new XCommand(OnDone);
        }

        public ICommand DoneCommand { get; }

        /// <summary>
        /// Closes the popup without awaiting it, then completes the shared task with false;
        /// TrySetResult makes repeated taps harmless.
        /// </summary>
        private void OnDone()
        {
            PopupNavigation.Instance.PopAsync().Forget();
            _tsc.TrySetResult(false);
        }
    }
}
