/*
 * Shows a password-change popup and returns a task that completes with whatever the view model
 * puts into the shared completion source, or with false once the popup disappears.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace Orders.Views
{
    public partial class ChangePasswordDialog : PopupPage
    {
        /// <summary>
        /// Created once per dialog instance, so calling ChangePassword again returns the same task,
        /// even if it has already completed.
        /// </summary>
        readonly TaskCompletionSource<bool> _tsc; 

        public ChangePasswordDialog()
        {
            _tsc = new TaskCompletionSource<bool>();
            InitializeComponent ();
        }

        public Task<bool> ChangePassword()
        {
            BindingContext = new ViewModels.ChangePasswordViewModel(_tsc);
            PopupNavigation.Instance.PushAsync(this);

            return _tsc.Task;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // TrySetResult leaves an earlier result in place, so this false applies only when the
            // dialog closes without one.
            _tsc.TrySetResult(false);
        }

        void OnClose(object sender, EventArgs e)
        {
            PopupNavigation.Instance.PopAsync();
        }
    }
}
