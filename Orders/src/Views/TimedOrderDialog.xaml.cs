/*
 * Shows a popup for picking a timed order and hands the outcome back as an awaitable task. The
 * view model gets the same completion source. Closing or dismissing the popup completes the task
 * with null.
 */
using Orders.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Shared;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimedOrderDialog : PopupPage
    {
        readonly TaskCompletionSource<TimedOrder> _tsc;

        public TimedOrderDialog()
        {
            _tsc = new TaskCompletionSource<TimedOrder>();

            InitializeComponent();
        }

        public Task<TimedOrder> TimedOrder(StoreItemData store, OrderType orderType)
        {
            var vm = new TimedOrderViewModel(_tsc, store, orderType);

            // With no times to offer, the popup is never pushed and callers get null at once.
            if (vm.HasNoTimes)
            {
                _tsc.TrySetResult(null);
            }
            else
            {
                BindingContext = vm;
                PopupNavigation.Instance.PushAsync(this);
            }

            return _tsc.Task;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // TrySetResult does nothing if the task already has a result, so an earlier result
            // stands; otherwise dismissal yields null.
            _tsc.TrySetResult(null);
        }


        void OnClose(object sender, EventArgs e)
        {
            _tsc.TrySetResult(null);
            PopupNavigation.Instance.PopAsync();
        }
    }
}
