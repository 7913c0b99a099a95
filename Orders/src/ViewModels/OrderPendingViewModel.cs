/*
 * Shows a pending order's status and a map pin, and refreshes them from the server while the page
 * is in front. Initialization reads the order id, loads the status once, then starts a 15-second
 * timer that refreshes only while the navigation flag is set. Navigating to the page sets that
 * flag and navigating away clears it. Each refresh replaces the status, the contactless and
 * delivery flags, and the pin collection. Opening the map goes to the track page for an order that
 * is away, and otherwise launches the device map app at the pin.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Orders.Api.Data;
using Orders.Helpers;
using Orders.Services;
using Orders.Views;
using Shared;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using XamarinEssentials = Xamarin.Essentials;

namespace Orders.ViewModels
{
    public class OrderPendingViewModel : ViewModelBase
    {
        private string _orderGuid;
        private OrderStatusData _orderStatus;
        private bool _isContactless;
        private bool _isDelivery;
        private ObservableCollection<CustomMapPin> _pins;
        /// <summary>
        /// The navigation handlers set and clear this flag, and the timer reads it so refreshes
        /// pause while another page is on top.
        /// </summary>
        private bool _mustRefresh;

        public OrderPendingViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            IAmHereCommand = new XCommand(OnIAmHere);
            RefreshCommand = new XCommand(OnRefresh);
            OpenMapCommand = new XCommand(OnOpenMap);
        }

        public ICommand IAmHereCommand { get; }
        public ICommand RefreshCommand { get; }
        public ICommand OpenMapCommand { get; }

        public OrderStatusData OrderStatus
        {
            get => _orderStatus;
            set => SetProperty(ref _orderStatus, value);
        }

        public bool IsContactless
        {
            get => _isContactless;
            set => SetProperty(ref _isContactless, value);
        }

        public bool IsDelivery
        {
            get => _isDelivery;
            set => SetProperty(ref _isDelivery, value);
        }

        public ObservableCollection<CustomMapPin> Pins
        {
            get => _pins;
            set => SetProperty(ref _pins, value);
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            _mustRefresh = false;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            _mustRefresh = true;
        }

        protected override async Task OnInitializeAsync(INavigationParameters parameters)
        {
            // Without an OrderGuid parameter nothing is loaded and no timer starts, so OrderStatus
            // and Pins stay null.
            if (parameters.TryGetValue("OrderGuid", out _orderGuid))
            {
                await Refresh();

                // Returning true keeps the timer repeating; in this class it is never stopped,
                // only skipped while _mustRefresh is false.
                Device.StartTimer(TimeSpan.FromSeconds(15), () =>
                {
                    if (_mustRefresh)
                    {
                        OnRefresh();
                    }
                    return true;
                });
            }
        }

        private async Task Refresh()
        {
            var orderStatus = await OrderServices.OrderStatus(_orderGuid);
            OrderStatus = orderStatus;

            // Contactless arrival applies only to Ahead (pickup) orders. A Contactless flag on other
            // order types is ignored.
            IsContactless = OrderStatus.OrderTypeId == (int)OrderType.Pickup && OrderStatus.Contactless;
            IsDelivery = OrderStatus.OrderTypeId == (int)OrderType.Delivery;

            // The default Position is latitude 0 and longitude 0, and it stays that way when
            // geocoding finds no match.
            Position position = default;
            if (OrderStatus.OrderTypeId == (int)OrderType.Delivery)
            {
                // Delivery orders are geocoded from the address, city and province or state joined
                // by spaces, and the first match is used.
                var geoLocations = await new Geocoder().GetPositionsForAddressAsync($"{OrderStatus.Address} {OrderStatus.City} {OrderStatus.ProvinceState}");
                if (geoLocations.Count() > 0)
                {
                    position = geoLocations.First();
                }
            }
            else
            {
                // Other order types use the latitude and longitude carried in the status.
                position = new Position(OrderStatus.Latitude, OrderStatus.Longitude);
            }

            
            // Pin type by order type: Delivery gives DeliveryCar, and any other type InverseStore.
            var pin = new CustomMapPin
            {
                Label = OrderStatus.Address,
                Name = OrderStatus.Address,
                Address = OrderStatus.Address,
                PinType = OrderStatus.OrderTypeId == (int)OrderType.Delivery ? PinType.DeliveryCar : OrderStatus.OrderTypeId == (int)OrderType.Pickup ? PinType.InverseStore : PinType.InverseStore,
                Position = position,
            };
            // A new collection is assigned on every refresh, so the bound Pins property is
            // replaced each time instead of being edited in place.
            Pins = new ObservableCollection<CustomMapPin>
            {
                pin
            };
        }

        private Task OnRefresh()
        {
            // The timer and the refresh command both come through here and run Refresh via
            // ExecuteBlocking, while the first load calls Refresh directly.
            return ExecuteBlocking(Refresh);
        }

        private async void OnOpenMap()
        {
            var outPin = Pins?.FirstOrDefault();
            // A pin exists only after a refresh has set OrderStatus, and the pin is checked first,
            // so ProgressStatus is read only after a load. Before the first refresh the command
            // does nothing.
            if (outPin != null && OrderStatus.ProgressStatus == (int)OrderProgressStatus.Away)
            {
                // An order on its way is followed on the track page, from the store to the pin's
                // destination.
                var parameters = new NavigationParameters
                {
                    { "isNavigate", false },
                    { "HasEstimatedOut", OrderStatus.EstimatedOut.HasValue },
                    { "EstimatedOut", OrderStatus.EstimatedOut?.ToString("h:mm tt") },
                    { "StorePosition", new Position(OrderStatus.Latitude, OrderStatus.Longitude) },
                    { "UserPosition", outPin.Position },
                };
                // Passing isNavigate false makes the track page use its Track Order title and add
                // a driver pin. The estimated time travels as hour, minute and AM/PM text.
                await NavigationService.NavigateAsync(nameof(TrackOrderViewModel), parameters, true, true);
            }
            else if (outPin != null)
            {
                // Any other order opens the device map app at the pin's position, named with the
                // pin's label, which is the order address.
                var store = new XamarinEssentials.Location(outPin.Position.Latitude, outPin.Position.Longitude);
                var placemark = new XamarinEssentials.Placemark
                {
                    CountryName = "United States",
                    Location = store,
                    Thoroughfare = outPin.Address
                };
                var options = new XamarinEssentials.MapLaunchOptions { Name = outPin.Label };
                await XamarinEssentials.Map.OpenAsync(placemark, options);
            }
        }

        private async void OnIAmHere()
        {
            var parameters = new NavigationParameters
            {
                { "Source", OrderStatus.ContactlessUrl },
                { "Title", "I Am Here" }
            };
            // Opens the contactless link from the last refresh in the web view page, under the I
            // Am Here title.
            await NavigationService.NavigateAsync("NavigationPage/WebViewViewModel", parameters, true, true);
        }
    }
}
