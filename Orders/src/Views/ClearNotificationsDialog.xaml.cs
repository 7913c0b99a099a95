/*
 * Shows a popup about clearing notifications and returns a task holding the user's answer. The
 * dialog and its view model share one completion source, and only the first result set counts.
 */
using Orders.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClearNotificationsDialog : PopupPage
    {
        private readonly TaskCompletionSource<bool> _tsc;
        
        public ClearNotificationsDialog()
        {
            _tsc = new TaskCompletionSource<bool>();
            InitializeComponent();
        }
        
        public Task<bool> ClearNotifications()
        {
            // The view model gets the same completion source so it can complete the task itself.
            BindingContext = new ClearNotificationsViewModel(_tsc);
            PopupNavigation.Instance.PushAsync(this, true);

            return _tsc.Task;
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Resolves false if the popup leaves the screen without an answer, so the awaiting
            // caller is not left waiting.
            _tsc.TrySetResult(false);
        }

        void OnClose(object sender, EventArgs e)
        {
            PopupNavigation.Instance.PopAsync(true);
            _tsc.TrySetResult(false);
        }
    }
}
