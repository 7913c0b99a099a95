/*
 * Opens this popup and returns a task that finishes with the user's attribute settings. The view
 * model receives the shared completion source and can complete it. If the popup disappears while
 * the task is still pending, the task finishes with a default result instead.
 */
using System.Threading.Tasks;
using Orders.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Shared;

namespace Orders.Views
{
    public partial class AttributesDialog : PopupPage
    {
        /// <summary>
        /// Created once per dialog, so repeated Configure calls on one instance return the same
        /// task.
        /// </summary>
        private readonly TaskCompletionSource<AttributesConfigureResult> _tsc;

        public AttributesDialog()
        {
            _tsc = new TaskCompletionSource<AttributesConfigureResult>();
            InitializeComponent();
        }

        public Task<AttributesConfigureResult> Configure(OptionBase option)
        {
            BindingContext = new AttributesViewModel(_tsc, option);
            // The push is not awaited, so the caller gets the task while the popup is still
            // opening.
            PopupNavigation.Instance.PushAsync(this);
            return _tsc.Task;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // TrySetResult does nothing if the view model already completed the task; otherwise
            // the caller gets both flags false and a null last value.
            _tsc.TrySetResult(new AttributesConfigureResult(false, false, LightOption.Normal, null));
        }

        private void OnClose(object sender, System.EventArgs e)
        {
            PopupNavigation.Instance.PopAsync();
        }
    }
}
