/*
 * Drives a yes/no confirmation popup: each command closes the top popup and completes the
 * TaskCompletionSource passed in with true for yes or false for no, and the code awaiting that
 * source's Task receives the answer.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Rg.Plugins.Popup.Services;
using Shared;
using UXDivers.Grial;

namespace Orders.ViewModels
{
    public class ClearNotificationsViewModel : ViewModelBase
    {
        private readonly TaskCompletionSource<bool> _tsc;

        public ClearNotificationsViewModel(TaskCompletionSource<bool> tsc)
        {
            _tsc = tsc;
            YesCommand = new XCommand(OnYes);
            NoCommand = new XCommand(OnNo);
        }

        public ICommand YesCommand { get; }
        public ICommand NoCommand { get; }
        
        private async Task OnYes()
        {
            // The pop is not awaited, so the answer is set without waiting for the pop to finish;
            // TrySetResult ignores any later tap.
            PopupNavigation.Instance.PopAsync(true).Forget();
            _tsc.TrySetResult(true);
        }

        private async Task OnNo()
        {
            PopupNavigation.Instance.PopAsync(true).Forget();
            _tsc.TrySetResult(false);
        }
    }
}
