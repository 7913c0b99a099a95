using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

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

            if (!_requested || _popup != null)
                return;

            _popup = new PopupPage { Content = new ActivityIndicator(), CloseWhenBackgroundIsClicked = false };
            await PopupNavigation.Instance.PushAsync(_popup, false);
        }

        public static async Task Hide()
        {
            _requested = false;
            var popup = _popup;
            _popup = null;
            if (popup != null && PopupNavigation.Instance.PopupStack.Contains(popup))
                await PopupNavigation.Instance.RemovePageAsync(popup, false);
        }
    }
}
