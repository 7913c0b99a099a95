/*
 * Backs a popup that asks the user how a location should be obtained. Each command closes the
 * popup and hands a RequestLocationResult to the caller through the shared task source, which the
 * caller awaits. UseAddress starts true only for delivery orders.
 */
using Orders;
using Rg.Plugins.Popup.Services;
using System.Threading.Tasks;
using UXDivers.Grial;
using Shared;
using System.Windows.Input;

namespace Orders.ViewModels
{
    public class RequestLocationViewModel : ViewModelBase
    {
        /// <summary>
        /// Supplied by the caller, who awaits its Task; TrySetResult means any command after the
        /// first is ignored instead of throwing.
        /// </summary>
        private readonly TaskCompletionSource<RequestLocationResult> _tsc;
        private bool _useAddress = false;

        public RequestLocationViewModel(TaskCompletionSource<RequestLocationResult> tsc, OrderType orderType)
        {
            _tsc = tsc;
            // Only delivery orders start with an address required.
            UseAddress = orderType == OrderType.Delivery;
            RequestLocationCommand = new XCommand(OnRequestLocation);
            TypeAddressCommand = new XCommand(OnTypeAddress);
            SelectOptionCommand = new XCommand(OnSelectOption);
        }

        public ICommand RequestLocationCommand { get; }
        public ICommand TypeAddressCommand { get; }
        public ICommand SelectOptionCommand { get; }

        public bool UseAddress
        {
            get => _useAddress;
            set => SetProperty(ref _useAddress, value);
        }

        private void OnRequestLocation()
        {
            var result = new RequestLocationResult(true, true);
            // The pop is started but not awaited, so the result is set before the popup finishes
            // closing.
            PopupNavigation.Instance.PopAsync().Forget();
            _tsc.TrySetResult(result);
        }

        private void OnTypeAddress()
        {
            // RequestLocation defaults to false, so this means the address will be typed instead.
            var result = new RequestLocationResult(true);
            PopupNavigation.Instance.PopAsync().Forget();
            _tsc.TrySetResult(result);
        }

        private void OnSelectOption(object param)
        {
            // A null or non-bool parameter, such as the string "true", is ignored: the popup stays
            // open and the task stays pending.
            if (param is bool)
            {
                var requestLocation = (bool)param;
                var result = new RequestLocationResult(true, requestLocation);
                PopupNavigation.Instance.PopAsync().Forget();
                _tsc.TrySetResult(result);
            }
        }
    }

    public class RequestLocationResult
    {
        public RequestLocationResult(bool success, bool requestLocation = false)
        {
            Success = success;
            RequestLocation = requestLocation;
        }

        public bool Success { get; set; }
        public bool RequestLocation { get; set; }
    }
}
