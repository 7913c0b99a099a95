using System;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Orders
{
    /// <summary>
    /// The app-wide loader: a popup holding the ActivityIndicator view. Unless asked to show it
    /// now, it appears only when the work takes longer than a short delay, so quick calls do not
    /// flash it.
    /// </summary>
    public static class LoadingIndicator
    {
        const int ShowDelay = 300;

        static PopupPage _popup;
        static bool _requested;

        public static async void Show(bool now = false)
        {
            if (_requested)
                return;

            _requested = true;
            if (!now)
                await Task.Delay(ShowDelay);

            // Checked and pushed on the UI thread, where Hide runs too: a caller off the UI thread
            // (the store map's status call) cannot hide the loader between the two and leave it up.
            await OnMainThread(async () =>
            {
                if (!_requested || _popup != null)
                    return;

                _popup = new PopupPage { Content = new ActivityIndicator(), CloseWhenBackgroundIsClicked = false };
                await PopupNavigation.Instance.PushAsync(_popup, false);
            });
        }

        public static Task Hide() => OnMainThread(async () =>
        {
            _requested = false;
            var popup = _popup;
            _popup = null;
            if (popup != null && PopupNavigation.Instance.PopupStack.Contains(popup))
                await PopupNavigation.Instance.RemovePageAsync(popup, false);
        });

        static Task OnMainThread(Func<Task> work) => Device.IsInvokeRequired ? Device.InvokeOnMainThreadAsync(work) : work();
    }
}
