/*
 * Shows a cash-payment popup and returns a task that finishes when a result is set on a completion
 * source shared with the view model, or with null once the popup closes.
 */
using System;
using System.Threading.Tasks;
using Orders.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Orders.Views
{
    public partial class AddCashPaymentDialog : PopupPage
    {
        /// <summary>
        /// Created once per dialog, so each instance serves one CashPayment call; once a result is
        /// set, later TrySetResult calls have no effect.
        /// </summary>
        private readonly TaskCompletionSource<ActivePaymentMethod> _tsc;

        public AddCashPaymentDialog()
        {
            _tsc = new TaskCompletionSource<ActivePaymentMethod>();
            InitializeComponent();
        }

        public Task<ActivePaymentMethod> CashPayment(decimal balance)
        {
            BindingContext = new AddCashPaymentViewModel(_tsc, balance);

            // Not awaited, so the returned task tracks the payment result, not the push.
            PopupNavigation.Instance.PushAsync(this, true);
            return _tsc.Task;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            entry.FocusEntry();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Yields null when the popup leaves without a result, releasing awaiting callers.
            _tsc.TrySetResult(null);
        }

        private void OnClose(object sender, EventArgs e)
        {
            PopupNavigation.Instance.PopAsync(true);
            _tsc.TrySetResult(null);
        }
    }
}
