/*
 * Loads the signed-in user's order history, splits it into completed and pending lists sorted
 * newest first, and lets the user open a pending order's status, rate a completed order or repeat
 * it. History loads on initialization and then every five minutes, but only while this page is the
 * one navigated to. Repeating an order rebuilds the ordering context. It resolves the store (and
 * for delivery the address) and checks opening or asks for a scheduled time. It then caches the
 * store menu in the session, rebuilds the cart items, writes store, order type and address to
 * storage, and jumps to the order detail page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Orders.Api.Data;
using Orders.Services.Events;
using Orders.Views;
using Prism.Events;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using Shared;
using Xamarin.Forms;
using Status = Orders.Api.Data.Status;

namespace Orders.ViewModels
{
    public class OrderHistoryViewModel : ItemViewModelBase
    {
        private List<CompletedOrder> _ordersCompleted;
        private List<PendingOrder> _pendingOrders;
        /// <summary>
        /// True between OnNavigatedTo and OnNavigatedFrom; it gates the periodic refresh.
        /// </summary>
        private bool _mustRefresh;
        private bool _showRating;
        private int _ratingMode;

        /// <summary>
        /// Decides per order whether rating is still offered. Rating must be enabled and the mode
        /// must not be -1; the mode is the number of days allowed since the order was placed. Only
        /// calendar dates are compared, so with mode 7 an order placed 3 days ago gives 3 &lt; 7
        /// and may be rated, while one placed 7 days ago may not. Orders with no placed date are
        /// never rateable.
        /// </summary>
        private Func<OrderTemplate, bool> _canRate =>
            x =>
            {
                if (_showRating && _ratingMode != -1)
                {
                    if (x.PlacedDate.HasValue)
                    {
                        var placedDate = x.PlacedDate.Value;
                        return ((DateTime.Now.Date - placedDate.Date).TotalDays < _ratingMode);
                    }
                }

                return false;
            };

        public OrderHistoryViewModel(INavigationService navigationService, IEventAggregator eventAggregator) : base(navigationService, eventAggregator,
            PageMessage.OrderHistory)
        {
            CheckOrderStatusCommand = new XCommand(OnCheckOrderStatus);
            RateCommand = new XCommand(OnRate);
            RepeatCommand = new XCommand(OnRepeat);
            RefreshCommand = new XCommand(OnRefresh);
        }

        public ICommand RefreshCommand { get; }
        public ICommand CheckOrderStatusCommand { get; }
        public ICommand RateCommand { get; set; }
        public ICommand RepeatCommand { get; set; }

        public List<CompletedOrder> OrdersCompleted { get => _ordersCompleted; set => SetProperty(ref _ordersCompleted, value); }
        public List<PendingOrder> PendingOrders
        {
            get => _pendingOrders; set
            {
                // The badge text depends on this list, so its change is raised after every
                // assignment, even when SetProperty finds the same reference.
                SetProperty(ref _pendingOrders, value);
                RaisePropertyChanged(nameof(PendingOrdersBadge));
            }
        }

        public string PendingOrdersBadge
        {
            get
            {
                // Gives an empty string when there are no pending orders, so the badge shows
                // nothing rather than 0.
                if (PendingOrders != null && PendingOrders.Count > 0)
                    return PendingOrders.Count.ToString();

                return string.Empty;
            }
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
            // The rating settings are read here, before the first Refresh, because _canRate uses
            // them while completed orders are built.
            _showRating = SessionServices.GlobalSettings.SatisfactionRating;
            _ratingMode = SessionServices.GlobalSettings.SatisfactionRatingMode;

            await Refresh();

            // Device.StartTimer keeps repeating because the callback always returns true; each
            // tick refreshes only while _mustRefresh is set.
            Device.StartTimer(TimeSpan.FromMinutes(5), () =>
            {
                if (_mustRefresh)
                {
                    OnRefresh();
                }
                return true;
            });
        }
        
        private async Task Refresh()
        {
            var history = await AccountServices.GetOrderHistory(StorageServices.UserGuid);
            // Sorts newest first by PlacedDate, and orders without one sort last because a null
            // date compares lower. Rating eligibility is fixed per order here and only changes on
            // the next refresh.
            OrdersCompleted = history.CompletedOrders
                .OrderByDescending(x => x.PlacedDate)
                .Select(x => new CompletedOrder(x, _canRate.Invoke(x)))
                .ToList();
            
            PendingOrders = history.PendingOrders
                .OrderByDescending(x => x.PlacedDate)
                .Select(x => new PendingOrder(x))
                .ToList();

            // The menu and home badges follow the pending count.
            SessionServices.OrderHistoryCount = PendingOrders.Count;
            EventAggregator.GetEvent<PendingOrderCountEvent>().Publish(PendingOrders.Count);
        }

        private Task OnRefresh()
        {
            // Wraps Refresh in ExecuteBlocking, as rating does; the first load in
            // OnInitializeAsync calls Refresh directly.
            return ExecuteBlocking(Refresh); ;
        }
        
        private async Task OnCheckOrderStatus(object param)
        {
            // Opens the pending order's status page by its guid; FromHistory tells that page where
            // it was opened from.
            if (param is PendingOrder pendingOrder)
            {
                var navigationParams = new NavigationParameters
                {
                    { "OrderGuid", pendingOrder.OrderGuid },
                    { "FromHistory", true },
                };
                await NavigationService.NavigateAsync(nameof(OrderPendingViewModel), navigationParams);
            }
        }

        private async Task OnRate(object param)
        {
            if (param is CompletedOrder completedOrder)
            {
                var ratingOrder = new RateFoodDialog();
                var orderRated = await ratingOrder.RateFood(completedOrder.OrderGuid);

                // Only a true result reloads the history, which brings in the order's updated
                // Rated flag and so turns off its CanRate.
                if (orderRated)
                {
                    await ExecuteBlocking(Refresh);
                }
            }
        }

        private async Task OnRepeat(object param)
        {
            if (param is CompletedOrder completedOrder)
            {
                await ExecuteBlocking(RepeatOrder, completedOrder);
            }
        }

        private async Task RepeatOrder(CompletedOrder orderCompleted)
        {
            var recallOrderResult = await OrderServices.GetHistoricalOrder(orderCompleted.DivisionGuid, orderCompleted.OrderGuid);
            // A non-empty Message means the recall failed; it is shown and nothing else changes.
            if (recallOrderResult != null && !string.IsNullOrEmpty(recallOrderResult.Message))
            {
                await DialogServices.DisplayAlertAsync("Unable to recall selected order", recallOrderResult.Message, DefaultErrorOkButton);
                return;
            }

            var order = recallOrderResult.Data;
            var orderAddress = order.OrderDetails.Address;
            StoreItemData store = null;
            StoreData storeResult;
            DeliveryAddress deliveryAddress = null;

            // Delivery orders re-resolve the saved address to a street, a serving location and a
            // store. Any step that finds nothing shows an alert and stops before any session or
            // storage change.
            if ((OrderType)order.OrderType == OrderType.Delivery)
            {
                // Splits the saved street line at the first space: "123 Main St" gives number
                // "123" and a name starting at min(4, 11) = 4, "Main St". A line "123" gives an
                // empty name via min(4, 3) = 3. A leading space gives an empty number and the
                // whole line as the name.
                var streetNumber = orderAddress.StreetAddress.Split(' ')[0];
                var streetName = orderAddress.StreetAddress.Substring(streetNumber.Length > 0 ? Math.Min(streetNumber.Length + 1, orderAddress.StreetAddress.Length) : 0);

                var addressSearch = await LookupServices.Address(streetNumber, streetName);
                
                if (addressSearch.Streets.Count() == 0)
                {
                    await DialogServices.DisplayAlertAsync(string.Empty, "Delivery address not found", DefaultErrorOkButton);
                    return;
                }

                // Keeps the first returned street whose postal code, state and city all match the
                // saved address exactly.
                var selectedStreet = addressSearch.Streets
                    .FirstOrDefault(x => x.PostalZip == orderAddress.PostalZip && x.ProvinceState == orderAddress.StateName && x.City == orderAddress.City);

                if (selectedStreet == null)
                {
                    await DialogServices.DisplayAlertAsync(string.Empty, "Selected delivery address not found", DefaultErrorOkButton);
                    return;
                }

                // The location with the highest Priority serves the order.
                var selectedStore = selectedStreet.Locations.OrderByDescending(x => x.Priority).FirstOrDefault();
                if (selectedStore == null)
                {
                    await DialogServices.DisplayAlertAsync(string.Empty, "Address no longer serviced by the selected store", DefaultErrorOkButton);
                    return;
                }

                storeResult = await LookupServices.Store(selectedStore.LocationGuid);
                if (storeResult == null)
                {
                    await DialogServices.DisplayAlertAsync(string.Empty, "Store not found", "OK");
                    return;
                }

                store = storeResult.Location;

                // Rechecks that the chosen store is among those serving this street block,
                // matching each entry's DivisionGuid against the store's LocationGuid.
                var stores = await LookupServices.StoresByAddress(selectedStore.StreetBlockId);
                if (!stores.Any(x => x.DivisionGuid == store.LocationGuid))
                {
                    await DialogServices.DisplayAlertAsync(string.Empty, "Selected store is not available for this address", DefaultErrorOkButton);
                    return;
                }

                // After the Any check above, this lookup always finds the entry. That entry
                // supplies the delivery status and quote times, and below it supplies the taxes.
                var streetSelected =
                    stores.FirstOrDefault(x => x.DivisionGuid == store.LocationGuid);
                if (streetSelected != null)
                {
                    store.DeliveryAddressStatus = streetSelected;
                    StoreHelper.UpdateQuoteTimes(store, streetSelected.QuoteTimes);
                }

                // Builds the delivery address from the matched street and location but keeps the
                // unit from the saved order; QuoteTime is the location's delivery quote, or null
                // if it has none.
                deliveryAddress = new DeliveryAddress
                {
                    City = selectedStreet.City,
                    CountryName = selectedStreet.Country,
                    StateName = selectedStreet.ProvinceState,
                    PostalZip = selectedStreet.PostalZip,
                    StreetAddress = selectedStreet.Address,
                    CountyName = selectedStreet.County,
                    StreetBlockId = selectedStore.StreetBlockId,
                    MapCoordinate = selectedStore.MapCoordinate,
                    Taxes = streetSelected?.Taxes,
                    Unit = orderAddress.Unit,
                    QuoteTime = selectedStore.QuoteTimes.FirstOrDefault(x => x.OrderType == (int)OrderType.Delivery)
                };
            }
            else
            {
                // Non-delivery orders just reload the store the order was placed at.
                storeResult = await LookupServices.Store(order.DivisionGuid);
                if (storeResult == null)
                {
                    await DialogServices.DisplayAlertAsync(string.Empty, "Store not found", "OK");
                    return;
                }

                store = storeResult.Location;
            }

            StoreHelper.UpdateStoreData(store, storeResult, (OrderType)order.OrderType);

            // A closed store stops the recall when ClosedByReason is set; otherwise it offers a
            // scheduled order, and declining that also stops. An open store clears any earlier
            // scheduled time so no old schedule carries over.
            if (!store.IsOpen)
            {
                if (store.ClosedByReason)
                {
                    await DialogServices.DisplayAlertAsync("Location not available", $"The location is not available currently for {(OrderType)order.OrderType}.  Please try again later",
                        DefaultErrorOkButton);
                    return;
                }

                if (!await AskTimedOrder(store, (OrderType)order.OrderType))
                    return;
            }
            else
            {
                StorageServices.OrderScheduleTime = null;
                StorageServices.OrderScheduleTimeRange = string.Empty;
            }

            // Loads the store's initial menu for this order type and caches it in the session
            // before the items are rebuilt.
            var storeMenu = await StoreServices.StoreInitialMenu(store.LocationGuid, order.OrderType);
            LoadStoreMenu(storeMenu, store.LocationGuid, (OrderType) order.OrderType, store.ShowItemDropShadows);

            List<CartItem> orderItems = new List<CartItem>();
            List<string> unableItems = new List<string>();
            // Each recallable item is fetched again from the store and turned into a cart item.
            // Delivery orders use taxes from the delivery address and other orders use the menu's
            // taxes. Items that cannot be recalled, or for which CreateCartItem returns null, are
            // collected by name. A single failed fetch aborts the recall before the cart and
            // stored order data are touched.
            foreach (var seat in order.Seats)
            {
                foreach (var orderItem in seat.Items)
                {
                    if (orderItem.CanRecall)
                    {
                        var asyncResult = await ExecuteBackground(StoreServices.GetItem, store.LocationGuid, -1, order.OrderType, orderItem.ItemId);
                        if (!asyncResult.Succeeded)
                        {
                            await DialogServices.DisplayAlertAsync(string.Empty, "An error has occurred obtaining the items.", DefaultErrorOkButton);
                            return;
                        }
                        else
                        {
                            var item = OrderFormatHelper.CreateCartItem(asyncResult.Result, orderItem, order.OrderType == (int) OrderType.Delivery ? deliveryAddress.Taxes : storeMenu.Taxes);

                            if (item != null)
                                orderItems.Add(item);
                            else
                                unableItems.Add(orderItem.Name);
                        }
                    }
                    else
                    {
                        unableItems.Add(orderItem.Name);
                    }
                }
            }

            // Storage is written only after every item fetch has succeeded. DeliveryAddress is
            // null for non-delivery orders, and UpdateUserConfigurationEvent is published once the
            // new store, type and address are stored.
            StorageServices.LatestStore = store;
            StorageServices.OrderType = (OrderType)order.OrderType;
            StorageServices.DeliveryAddress = deliveryAddress;
            // The cart is emptied first so it holds only the recalled items.
            StorageServices.ClearCartItems();
            EventAggregator.GetEvent<UpdateUserConfigurationEvent>().Publish();

            AddItemsCart(orderItems);

            // Lists the skipped item names joined by commas, as in "Salad, Soda".
            if (unableItems.Count() > 0)
            {
                DialogServices.DisplayAlertAsync("Partial order recall", "The following items were not able to be recalled automatically: " + string.Join(", ", unableItems), DefaultErrorOkButton);
            }

            var navigationParams = new NavigationParameters
            {
                { "FromRepeatOrder", true },
            };

            // An absolute path, so the navigation stack is replaced by root, store menu and order
            // detail; FromRepeatOrder tells the detail page how it was reached.
            await NavigationService.NavigateAsync("/RootMasterDetailViewModel/NavigationPage/NewStoreMenuViewModel/OrderDetailViewModel", navigationParams);
        }

        /// <summary>
        /// Shows the scheduling dialog for a closed store. A null answer returns false and leaves
        /// the schedule untouched. Otherwise the date's ticks plus the time's ticks form one
        /// DateTime, which is stored with the chosen range text, and true is returned.
        /// </summary>
        private async Task<bool> AskTimedOrder(StoreItemData store, OrderType orderType)
        {
            var timedOrderDialog = new TimedOrderDialog();
            var timedOrder = await timedOrderDialog.TimedOrder(store, orderType);

            if (timedOrder == null)
                return false;

            var orderTime = new DateTime(timedOrder.Date.Ticks + timedOrder.Time.Ticks);
            StorageServices.OrderScheduleTime = orderTime;
            StorageServices.OrderScheduleTimeRange = timedOrder.TimeRange;

            return true;
        }

        /// <summary>
        /// Marks every menu item with the store's shadow setting and caches the menu with its order
        /// type and division. It also copies the menu's payment, discount and contactless options
        /// into session state.
        /// </summary>
        private void LoadStoreMenu(InitialStoreMenuData storeMenu, string divisionUuid, OrderType orderType, bool showItemShadows)
        {
            foreach (var item in storeMenu.Items)
            {
                item.ShowItemShadows = showItemShadows;
            }

            SessionServices.CachedMenu.Menu = storeMenu;
            SessionServices.CachedMenu.OrderType = orderType;
            SessionServices.CachedMenu.Division = divisionUuid;

            SessionServices.StoreAvailablePayments = storeMenu.Payments;
            SessionServices.Discounts = storeMenu.Discounts;
            SessionServices.GuestAllowCashPayment = storeMenu.GuestAllowCashPayment;
            SessionServices.AllowApplePay = storeMenu.AllowApplePayForMobile;
            SessionServices.AllowGooglePay = storeMenu.AllowGooglePayForMobile;
            SessionServices.ContactlessList = storeMenu.ContactlessList;

            SessionServices.AllowCreditCardForPickup = storeMenu.AllowCreditCardForPickup;
            SessionServices.AllowCreditCardForDelivery = storeMenu.AllowCreditCardForDelivery;
            SessionServices.AllowCashForPickup = storeMenu.AllowCashForPickup;
            SessionServices.AllowCashForDelivery = storeMenu.AllowCashForDelivery;
        }
    }

    /// <summary>
    /// Read-only view over one completed OrderTemplate, plus the rating-window result computed by
    /// the history view model.
    /// </summary>
    public class CompletedOrder : Order
    {
        private readonly OrderTemplate _data;
        private readonly bool _canRate;

        public CompletedOrder(OrderTemplate data, bool canRate)
        {
            _data = data;
            _canRate = canRate;
        }

        public string OrderGuid => _data.OrderGuid;
        public string DivisionGuid => _data.DivisionGuid;
        public string Store => _data.Division;
        public string Type => _data.OrderType;
        /// <summary>
        /// Falls back from the placed date to the delivered date, then to default(DateTime) when
        /// both are missing.
        /// </summary>
        public DateTime Date => _data.PlacedDate ?? _data.DeliveredDate ?? new DateTime();
        public string Menu => _data.Description;
        public string OrderType
        {
            get
            {
                // Id 3 is labelled Delivery and id 4 Pickup; any other id reads Dine In.
                switch (_data.OrderTypeId)
                {
                    case 3:
                        return "Delivery";
                    case 4:
                        return "Pickup";
                    default:
                        return "Dine In";
                }
            }
        }

        public string Status
        {
            get
            {
                switch (_data.OrderTypeId)
                {
                    case 3:
                        return _data.Address;
                    default:
                        return _data.Division;
                }
            }
        }

        /// <summary>
        /// Rating is offered only inside the window and only while the order has not been rated
        /// yet.
        /// </summary>
        public bool CanRate => _canRate && !_data.Rated;

        public bool IsDelivery => (Shared.OrderType)_data.OrderTypeId == Shared.OrderType.Delivery;

        /// <summary>
        /// Uses the same glyph per type as CurrentOrder.Icon; other types get an empty string.
        /// </summary>
        public string OrderTypeIcon
        {
            get
            {
                Shared.OrderType type = (Shared.OrderType)_data.OrderTypeId;
                switch (type)
                {
                    case Shared.OrderType.Delivery:
                        return "\uE91A";
                    case Shared.OrderType.Pickup:
                        return "\uE90E";
                    case Shared.OrderType.DineIn:
                        return "\uE962";
                    default:
                        return string.Empty;
                }
            }
        }
    }
}
