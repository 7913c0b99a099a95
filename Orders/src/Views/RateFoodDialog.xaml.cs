/*
 * Shows a popup for rating one order's food and returns a task that ends when the popup goes away,
 * with false unless the view model sharing the completion source completes it first.
 */
using System;
using System.Threading.Tasks;
using Orders.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Pages;

namespace Orders.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RateFoodDialog : PopupPage
    {
        /// <summary>
        /// Passed to the view model, so either side can complete the task the caller awaits.
        /// </summary>
        private readonly TaskCompletionSource<bool> _tsc;

        public RateFoodDialog()
        {
            _tsc = new TaskCompletionSource<bool>();

            InitializeComponent();
        }

        public Task<bool> RateFood(string orderGuid)
        {
            BindingContext = new RateFoodViewModel(_tsc, orderGuid);
            PopupNavigation.Instance.PushAsync(this);
            // The push is not awaited, so this returns while the popup is still opening.
            return _tsc.Task;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // TrySetResult does nothing if the task is already complete, so an earlier result is
            // kept.
            _tsc.TrySetResult(false);
        }

        private void OnClose(object sender, EventArgs e)
        {
            PopupNavigation.Instance.PopAsync();
            _tsc.TrySetResult(false);
        }
    }
}
