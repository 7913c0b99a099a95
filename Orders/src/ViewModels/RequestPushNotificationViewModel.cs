/*
 * Backs a popup that asks the user to enable push notifications; its one command closes the popup
 * and completes the caller's awaited task with true.
 */
using UXDivers.Grial;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Shared;
using System.Windows.Input;

namespace Orders.ViewModels
{
    public class RequestPushNotificationViewModel : ViewModelBase
    {
        private readonly TaskCompletionSource<bool> _tsc;

        public RequestPushNotificationViewModel(TaskCompletionSource<bool> tsc)
        {
            _tsc = tsc;
            EnableNotificationCommand = new XCommand(OnEnableNotification);
        }

        public ICommand EnableNotificationCommand { get; }

        private void OnEnableNotification()
        {
            PopupNavigation.Instance.PopAsync().Forget();
            // Repeated taps are harmless, because TrySetResult returns false instead of throwing
            // once the task is complete.
            _tsc.TrySetResult(true);
        }
    }
}
