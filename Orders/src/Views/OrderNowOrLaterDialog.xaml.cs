/*
 * Shows a popup asking when to place an order and returns the choice as a task. ChooseMoment
 * passes the completion source to the view model, pushes the page and returns the pending task; if
 * the popup disappears first, the task completes with Unspecified.
 */
using System;
using System.Threading.Tasks;
using Orders.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Shared;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;



namespace Orders.Views {
    public partial class OrderNowOrLaterDialog : PopupPage {
        readonly TaskCompletionSource<OrderMomentType> _tsc;

        public OrderNowOrLaterDialog() {
            _tsc = new TaskCompletionSource<OrderMomentType>();
            InitializeComponent();
        }

        public Task<OrderMomentType> ChooseMoment(string address, QuoteTime deliveryQuoteTime) {
            BindingContext = new OrderNowOrLaterViewModel(_tsc, address, deliveryQuoteTime);
            PopupNavigation.Instance.PushAsync(this);
            return _tsc.Task;
        }

        protected override void OnDisappearing() {
            base.OnDisappearing();

            // TrySetResult has no effect once a result exists, so an earlier choice is kept;
            // otherwise the caller gets Unspecified instead of waiting forever.
            _tsc.TrySetResult(OrderMomentType.Unspecified);
        }

        void OnClose(object sender, System.EventArgs e) {
            PopupNavigation.Instance.PopAsync();
        }
    }
}
