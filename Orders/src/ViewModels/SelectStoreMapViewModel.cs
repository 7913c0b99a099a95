/*
 * A view model for a map where the user picks a store for pickup or dine-in, or a delivery address
 * for delivery. Initialization loads the store lookup and keeps the stores that allow the current
 * order type online. It builds one pin per store, loads the signed-in user's favourites, and then
 * fills Stores: all store pins for pickup and dine-in, or a single location pin for delivery. A
 * delivery address can come from the search page, a favourite address or reverse geocoding of the
 * device location. Each of these runs PreselectServiceStores, which fills the shared
 * _deliveryServiceStores tuple. ProcessAddressStores later reads that tuple to save the store and
 * address and open the menu.
 */
using Orders;
using Orders.Api.Data;
using Orders.Services;
using Orders.ViewModels;
using Prism.Events;
using Prism.Navigation;
using Shared;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Orders.ViewModels
{
    public class SelectStoreMapViewModel : SelectStoreViewModelBase
    {
        #region Fields

        /// <summary>
        /// Forward-geocodes addresses picked from the search lookup so their pin sits on the
        /// geocoded position when one is found.
        /// </summary>
        private readonly Geocoder _geocoder;

        /// <summary>
        /// The stores kept by BuildStores for the current order type. CreatePins, the favourites
        /// loaders and the store search page all read this set, so BuildStores must run before any
        /// of them.
        /// </summary>
        IEnumerable<StoreItemData> _allStores;
        /// <summary>
        /// Kept in a field because BuildStores reads Schedules and HolidaySchedules through it
        /// rather than through its argument.
        /// </summary>
        StoresData _storeLookup;

        /// <summary>
        /// Pins for every store in _allStores, each already wired to the click and deselect
        /// handlers. They are shown only for pickup and dine-in.
        /// </summary>
        List<CustomMapPin> _allPins;
        /// <summary>
        /// Backing field for Stores. It holds either the store pins or one location pin, and it is
        /// replaced as a whole rather than edited.
        /// </summary>
        ObservableCollection<CustomMapPin> _stores;

        private StoreItemData _selectedStore;

        private bool _showUserLocation;
        private bool _useUserLocation;
        /// <summary>
        /// Raised before every programmatic move of the map to a pin.
        /// </summary>
        private bool _skipNextCenter;
        private bool _isShowingStores;
        private bool _isAddressSelected;
        private DeliveryAddress _selectedDeliveryLocation;

        private Location _userLocation;

        private bool _hasFavorites;
        private List<Address> _addresses;
        private List<StoreItemData> _favoriteStores;

        /// <summary>
        /// Result of the address type dialog from OnSelectCurrentLocation. ProcessAddressStores
        /// applies its unit, name and type when it is not null.
        /// </summary>
        private AddressTypeResult _addressType;
        /// <summary>
        /// Set when no delivery address could be worked out automatically. OnNavigatedTo consumes
        /// it once to open the address search.
        /// </summary>
        private bool _mustSearchAddress;
        /// <summary>
        /// Set once a delivery location pin has been placed automatically. It stops the favourites
        /// tab from being the default.
        /// </summary>
        private bool _hasLocationPreselected;
        /// <summary>
        /// Outcome of the latest PreselectServiceStores: the street block id of the first accepted
        /// store's location, plus the accepted stores. It is (0, null) when no store was accepted.
        /// </summary>
        private (int, List<StoreItemData>) _deliveryServiceStores;
        /// <summary>
        /// Tells the view to open on the favourites tab. It is computed once at the end of
        /// OnInitializeAsync.
        /// </summary>
        private bool _defaultFavoriteTab;

        #endregion

        #region Constructors

        /// <summary>
        /// Commands that take a parameter go through lambdas so the handlers can receive the bound
        /// item. MoveAndSelectPinCommand is not created here.
        /// </summary>
        public SelectStoreMapViewModel(INavigationService navigationService, IEventAggregator eventAggregator)
            : base(navigationService, eventAggregator)
        {
            _geocoder = new Geocoder();

            SelectStoreCommand = new XCommand(OnSelectStore);
            SearchAddressCommand = new XCommand(OnSearchAddress);
            SelectCurrentLocationCommand = new XCommand(OnSelectCurrentLocation);
            EditAddressCommand = new XCommand(OnEditAddress);
            SelectAddressCommand = new XCommand(p => OnSelectAddress(p));
            SelectFavoriteStoreCommand = new XCommand(p => OnSelectFavoriteStore(p));
            RemoveFavoriteStore = new XCommand(p => OnRemoveFavoriteStore(p));
            RemoveFavoriteAddress = new XCommand(p => OnRemoveFavoriteAddress(p));
            ChangeOrderTypeCommand = new XCommand(OnChangeOrderType);
        }

        #endregion

        #region Commands

        public ICommand SelectStoreCommand { get; }
        public ICommand SelectCurrentLocationCommand { get; }
        public ICommand SearchAddressCommand { get; }
        public ICommand ChangeOrderTypeCommand { get; }
        /// <summary>
        /// It has a public setter and every use is null-conditional, so map moves do nothing until
        /// it is assigned.
        /// </summary>
        public ICommand MoveAndSelectPinCommand { get; set; }
        public ICommand EditAddressCommand { get; }
        public ICommand SelectAddressCommand { get; }
        public ICommand SelectFavoriteStoreCommand { get; }
        public ICommand RemoveFavoriteStore { get; }
        public ICommand RemoveFavoriteAddress { get; }

        #endregion

        #region Properties

        /// <summary>
        /// Derived from SelectedStore, which is why the SelectedStore setter raises a change for
        /// this property too.
        /// </summary>
        public bool IsStoreSelected => SelectedStore != null;

        public Location UserLocation
        {
            get { return _userLocation; }
            set { SetProperty(ref _userLocation, value); }
        }

        public StoreItemData SelectedStore
        {
            get { return _selectedStore; }
            set
            {
                // IsStoreSelected has no backing field, so bindings only refresh because of the
                // explicit notification that follows.
                SetProperty(ref _selectedStore, value);
                RaisePropertyChanged(nameof(IsStoreSelected));
            }
        }

        /// <summary>
        /// What the map draws. Assigning a new collection raises one change for the whole set of
        /// pins.
        /// </summary>
        public ObservableCollection<CustomMapPin> Stores
        {
            get { return _stores; }
            set { SetProperty(ref _stores, value); }
        }

        public bool ShowUserLocation
        {
            get { return _showUserLocation; }
            set { SetProperty(ref _showUserLocation, value); }
        }

        public bool SkipNextCenter
        {
            get { return _skipNextCenter; }
            set { SetProperty(ref _skipNextCenter, value); }
        }

        public bool IsAddressSelected
        {
            get { return _isAddressSelected; }
            set { SetProperty(ref _isAddressSelected, value); }
        }

        public DeliveryAddress SelectedDeliveryLocation
        {
            get { return _selectedDeliveryLocation; }
            set
            {
                SetProperty(ref _selectedDeliveryLocation, value);
                // Keeps IsDeliveryLocationSelected in step, since it is derived from this value.
                RaisePropertyChanged(nameof(IsDeliveryLocationSelected));
            }
        }

        public bool IsShowingStores
        {
            get { return _isShowingStores; }
            set { SetProperty(ref _isShowingStores, value); }
        }

        public bool HasFavorites
        {
            get { return _hasFavorites; }
            set { SetProperty(ref _hasFavorites, value); }
        }

        public bool DefaultFavoriteTab
        {
            get { return _defaultFavoriteTab; }
            set { SetProperty(ref _defaultFavoriteTab, value); }
        }

        public List<Address> Addresses
        {
            get { return _addresses; }
            set { SetProperty(ref _addresses, value); }
        }

        public List<StoreItemData> FavoriteStores
        {
            get { return _favoriteStores; }
            set { SetProperty(ref _favoriteStores, value); }
        }

        public bool IsDeliveryLocationSelected => SelectedDeliveryLocation != null;
        #endregion

        #region Methods

        /// <summary>
        /// The parameters that open this map for an order type (from the welcome pages and the
        /// order type changes). Without a location fix the user is asked first: sharing the
        /// location makes the map use it, and pickup and dine-in preselect the nearest store;
        /// otherwise delivery opens the address search and pickup and dine-in show every store.
        /// Null when the prompt was dismissed.
        /// </summary>
        public static async Task<NavigationParameters> ParametersFor(OrderType orderType)
        {
            var useUserLocation = true;
            if (await LocationHelper.GetUserLocation() == null)
            {
                var answer = await new Orders.Views.RequestLocationDialog().RequestLocation(orderType);
                if (!answer.Success)
                {
                    return null;
                }

                useUserLocation = answer.RequestLocation;
            }

            // TempOrderType only overrides the stored order type for this map. OnInitializeAsync
            // falls back to StorageServices.OrderType when it is absent.
            var parameters = new NavigationParameters
            {
                { "TempOrderType", orderType },
            };

            if (useUserLocation)
            {
                parameters.Add("UseUserLocation", true);
                if (orderType != OrderType.Delivery)
                {
                    parameters.Add("PreselectStore", true);
                }
            }

            return parameters;
        }

        /// <summary>
        /// Handles both the first arrival and returns from other pages. The address parameters are
        /// processed before the store and preselect parameters, and the pending address search is
        /// opened last.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            // Both kinds of returned address are handled only when the IsAddressSelected flag is
            // present.
            if (parameters.TryGetValue("IsAddressSelected", out bool isAddressSelected))
            {
                IsAddressSelected = isAddressSelected;
                if (parameters.TryGetValue("Address", out StreetData address))
                {
                    await OnAddressSelectedFromLookup(address);
                }

                if (parameters.TryGetValue("FavoriteAddress", out Address favoriteStore))
                {
                    await OnSelectAddress(favoriteStore);
                }
            }

            // A favourite address removed on another page is reloaded here so the list does not
            // keep it.
            if (parameters.TryGetValue("FavoriteAddressRemoved", out bool addressRemoved) && addressRemoved)
            {
                await ExecuteBlocking(SetFavorites);
            }

            // A store passed back from the store search moves the map to that store's pin and
            // selects it.
            if (parameters.TryGetValue("Store", out StoreItemData store))
            {
                MoveAndSelectPinCommand?.Execute(store);
            }

            if (parameters.TryGetValue("PreselectStore", out bool preselect))
            {
                // Preselection needs pins, the mobile GPS setting and a true flag. ParametersFor
                // only adds this flag for pickup and dine-in.
                if (preselect && Stores != null && Stores.Count > 0 &&
                    SessionServices.GlobalSettings.UseMobileGPSForDelivery)
                {
                    // Set before the move so the map does not recenter over the preselected pin.
                    SkipNextCenter = true;

                    // Keeps the earlier pin on ties. With distances 2.5, 1.2 and 1.2 the second
                    // pin wins. When BuildStores had no user location, every distance is 0 and the
                    // first pin wins.
                    var nearestStore = Stores.Aggregate((s1, s2) => s1.Store.Distance <= s2.Store.Distance ? s1 : s2);
                    MoveAndSelectPinCommand?.Execute(nearestStore?.Store);
                }
            }

            if (_mustSearchAddress && SelectedOrderType == OrderType.Delivery)
            {
                // Cleared before navigating so that coming back to this page does not reopen the
                // search.
                _mustSearchAddress = false;

                var searchParameters = new NavigationParameters
                {
                    { "HasFavorites", HasFavorites },
                    { "Addresses", Addresses },
                };

                await NavigationService.NavigateAsync(nameof(SearchAddressViewModel), searchParameters, false, false);
            }

            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// Step order matters here. The user location must be known before BuildStores computes
        /// distances. _allStores must exist before the pins and favourites are built. Favourites
        /// must be loaded before SetMapPins checks HasFavorites.
        /// </summary>
        protected override async Task OnInitializeAsync(INavigationParameters parameters)
        {
            SelectedOrderType = parameters.TryGetValue("TempOrderType", out OrderType orderType)
                ? orderType
                : StorageServices.OrderType;

            // Any order type other than Delivery or Pickup is titled as dine-in.
            Title = SelectedOrderType == OrderType.Delivery ? "Delivery" : SelectedOrderType == OrderType.Pickup ? "Pickup" : "Dine In";

            // Delivery hides the store list because its map shows only the delivery location.
            IsShowingStores = SelectedOrderType != OrderType.Delivery;

            LoadPageMessages(SelectedOrderType == OrderType.Delivery ? PageMessage.Delivery :
                SelectedOrderType == OrderType.Pickup ? PageMessage.Pickup : PageMessage.DineIn);

            // This branch depends only on whether the key is present, and the value is written
            // straight into _useUserLocation. ParametersFor only ever adds true.
            if (parameters.TryGetValue("UseUserLocation", out _useUserLocation))
            {
                // Delivery reads the device location only when the global mobile GPS setting
                // allows it. Pickup and dine-in always read it.
                if (SelectedOrderType != OrderType.Delivery || SessionServices.GlobalSettings.UseMobileGPSForDelivery)
                {
                    ShowUserLocation = true;

                    await GetUserLocation();
                }
            }
            else
            {
                ShowUserLocation = false;
                // Without the location flag, a missing delivery location means the address search
                // must open. OnNavigatedTo only acts on this for delivery.
                _mustSearchAddress = SelectedDeliveryLocation == null;
            }

            // Assigned before BuildStores, which reads the schedules through this field.
            _storeLookup = await LookupServices.Stores();

            BuildStores(_storeLookup);
            CreatePins();
            // Must come before SetMapPins, because SetUserLocation only forces an address search
            // when HasFavorites is false.
            await SetFavorites();
            await SetMapPins();

            // For example, a signed-in delivery user with favourites, whose device location
            // produced no address pin and no pending search, opens on the favourites tab.
            DefaultFavoriteTab = HasFavorites && !_mustSearchAddress && !_hasLocationPreselected;
        }

        /// <summary>
        /// For users who are not signed in, nothing is loaded and HasFavorites keeps its current
        /// value.
        /// </summary>
        private async Task SetFavorites()
        {
            if (IsUserSigned())
            {
                if (SelectedOrderType == OrderType.Delivery)
                {
                    await SetFavoriteAddresses();
                }
                else
                {
                    await SetFavoriteStores();
                }
            }
        }

        private async Task SetFavoriteStores()
        {
            var favoriteStores = await AccountServices.GetFavoriteLocation(StorageServices.UserGuid);
            // An empty or null result empties the list, so a removed last favourite goes too.
            if (favoriteStores != null && favoriteStores.Count > 0)
            {
                // Keeps the order of _allStores and drops favourites not in the filtered set. For
                // example, a favourite store that disallows dine-in online vanishes here, yet
                // HasFavorites is still true.
                FavoriteStores =
                    _allStores.Where(x => favoriteStores.Any(y => y.LocationGuid == x.LocationGuid)).ToList();

                HasFavorites = true;
            }
            else
            {
                FavoriteStores = new List<StoreItemData>();
                HasFavorites = false;
            }
        }

        /// <summary>
        /// Only saved addresses linked to at least one location are considered.
        /// </summary>
        private async Task SetFavoriteAddresses()
        {
            var addresses =
                (await AccountServices.GetAddresses(StorageServices.UserGuid))?.Where(x => x.LocationGuids.Count > 0);

            if (addresses != null && addresses.Count() > 0)
            {
                var geocoder = new Geocoder();
                List<Address> favoriteAdsresses = new();
                // Adds one entry per pair of address and location whose store is in _allStores. An
                // address linked to two known stores yields two entries. HasFavorites becomes true
                // even if no pair matched.
                foreach (var address in addresses)
                {
                    foreach (var location in address.LocationGuids)
                    {
                        var store = _allStores.FirstOrDefault(x => x.LocationGuid == location);
                        if (store != null)
                        {
                            // Copies the store's status onto the entry so OnSelectAddress can
                            // refuse a closed store without another lookup.
                            var addressPlus = new Address(address, location);
                            addressPlus.EstimatedTime = store.EstimatedTime;
                            addressPlus.HasIntervalQuote = store.HasIntervalQuote;
                            addressPlus.StoreIsOpen = store.IsOpen;
                            addressPlus.ServicedBy = store.DivisionName;
                            addressPlus.ClosedByReason = store.ClosedByReason;
                            addressPlus.ClosedReason = store.StoreStatus;
                            favoriteAdsresses.Add(addressPlus);
                        }
                    }
                }

                Addresses = favoriteAdsresses;

                HasFavorites = true;
            }
            else
            {
                Addresses = new List<Address>();
                HasFavorites = false;
            }
        }

        private async Task OnAddressSelectedFromLookup(StreetData address)
        {
            // Fills _deliveryServiceStores, which every check below reads.
            await PreselectServiceStores(address);

            // (0, null) means no location yielded a store that was not closed by reason.
            if (_deliveryServiceStores.Item1 == 0 && _deliveryServiceStores.Item2 == null)
            {
                await DialogServices.DisplayAlertAsync("Location(s) not available",
                    $"There are no locations available currently for {SelectedOrderType}.  Please try again later", DefaultErrorOkButton);

                return;
            }

            if (_deliveryServiceStores.Item2 != null)
            {
                // The delivery quote time comes from the first open store; it is null when none
                // is open.
                var quoteTime = _deliveryServiceStores.Item2.Where(x => x.IsOpen).SelectMany(x => x.QuoteTimes)
                    .FirstOrDefault(x => x.OrderType == (int)OrderType.Delivery);

                // The address counts as open when any one of its stores is open.
                bool storeIsOpen = _deliveryServiceStores.Item2.Any(x => x.IsOpen);

                var deliveryAddress = address.ToDeliveryAddress();
                deliveryAddress.QuoteTime = quoteTime;
                deliveryAddress.IsStoreOpen = storeIsOpen;

                IEnumerable<Position> positions = null;

                // A geocoder failure is swallowed and treated like an empty result, which falls
                // back to the lookup's coordinates.
                try
                {
                    positions = await _geocoder.GetPositionsForAddressAsync($"{address.StreetNumber} {address.StreetName} {address.City} {address.ProvinceState}");
                }
                catch
                {
                    // ignored
                }

                // The geocoded position is preferred. Otherwise the first lookup location's
                // coordinates are used.
                if (positions != null && positions.Count() > 0)
                {
                    var position = positions.First();
                    deliveryAddress.Position = new Location(position.Latitude, position.Longitude);
                }
                else if (address.Locations.Count > 0)
                {
                    var locationAddress = address.Locations.First();
                    deliveryAddress.Position = new Location(locationAddress.Latitude, locationAddress.Longitude);
                }

                SetUserLocationOnMap(deliveryAddress);
            }
            else
            {
                await DialogServices.DisplayAlertAsync("Location(s) not available",
                    $"There are no locations available currently for {SelectedOrderType}.  Please try again later", DefaultErrorOkButton);
            }
        }

        /// <summary>
        /// Resets the tuple, then looks up each location of the address in turn. Each location
        /// needs two lookups: the street block status and the store details. A location whose
        /// lookup fails is skipped silently.
        /// </summary>
        private async Task PreselectServiceStores(StreetData address)
        {
            _deliveryServiceStores = (0, null);

            foreach (var location in address.Locations)
            {
                var serviceResult = await ExecuteBackground<int, List<StoreAddressData>>(LookupServices.StoresByAddress, location.StreetBlockId);

                if (serviceResult.Succeeded)
                {
                    var streetStatus = serviceResult.Result;

                    var result = await ExecuteBackground<string, StoreData>(LookupServices.Store, location.LocationGuid);
                    if (result.Succeeded)
                    {
                        var store = result.Result.Location;
                        if (store != null)
                        {

                            // The block status is matched to the store by comparing DivisionGuid
                            // with the location's LocationGuid. Without a match, the store keeps
                            // its own quote times.
                            var locationHours = streetStatus.FirstOrDefault(x => x.DivisionGuid == location.LocationGuid);
                            if (locationHours != null)
                            {
                                store.DeliveryAddressStatus = locationHours;
                                StoreHelper.UpdateQuoteTimes(store, locationHours.QuoteTimes);
                            }

                            // Runs after the block-status quote times are applied, with the
                            // delivery order type.
                            store.UpdateStoreData(result.Result, OrderType.Delivery);

                            // Stores closed by reason are dropped, so the tuple holds only stores
                            // that can take the order.
                            if (!store.ClosedByReason)
                            {
                                // The first accepted store fixes Item1. Locations A (block 12,
                                // closed by reason), B (block 15) and C (block 15) give (15, [B,
                                // C]).
                                if (_deliveryServiceStores.Item2 == null || _deliveryServiceStores.Item2.Count == 0)
                                {
                                    _deliveryServiceStores = (location.StreetBlockId, new List<StoreItemData> { store });
                                }
                                else
                                {
                                    _deliveryServiceStores.Item2.Add(store);
                                }
                            }
                        }
                    }
                }
            }
        }

        async Task OnSelectStore()
        {
            await SelectStore(SelectedStore, SelectedOrderType);
        }

        /// <summary>
        /// Selects the pin's store at once, then fetches its live status on a background task. The
        /// quote time is updated for the current order type.
        /// </summary>
        private void Store_MarkerClicked(object sender, EventArgs e)
        {
            var store = ((CustomMapPin)sender).Store;
            SelectedStore = store;

            Task.Run(async () =>
            {
                // Runs off the calling thread through Task.Run, and nothing awaits it.
                var result = await ExecuteBlocking<string, StoreStatusData>(LookupServices.StoreStatus, store.LocationGuid);
                if (result.Succeeded)
                {
                    var status = result.Result;
                    StoreHelper.UpdateQuoteTime(store, status.QuoteTimes, SelectedOrderType);

                    SelectedStore = store;
                }
            });
        }

        private async Task OnSearchAddress()
        {
            // Delivery opens the address search with the favourite addresses. Other order types
            // open the store search with the filtered stores, the user location and the favourite
            // stores.
            if (SelectedOrderType == OrderType.Delivery)
            {
                var parameters = new NavigationParameters
                {
                    { "HasFavorites", HasFavorites },
                    { "Addresses", Addresses },
                    {"FromSearchBar", true}
                };

                await NavigationService.NavigateAsync(nameof(SearchAddressViewModel), parameters);
            }
            else
            {
                var parameters = new NavigationParameters
                {
                    { "Stores", _allStores },
                    { "UserLocation", UserLocation },
                    { "OrderType", SelectedOrderType },
                    { "AskOrderTime", AskOrderTime },
                    { "HasFavorites", HasFavorites },
                    { "FavoriteStores", FavoriteStores },
                    { "FromSearchBar", true }
                };

                await NavigationService.NavigateAsync(nameof(SearchStoreViewModel), parameters);
            }
        }

        /// <summary>
        /// Confirms the delivery location shown on the map. IsConfiguringAddressType is reset on
        /// every early return.
        /// </summary>
        private async Task OnSelectCurrentLocation()
        {
            IsConfiguringAddressType = true;

            // Fails when no store was accepted, or when every accepted store is closed by reason.
            if (_deliveryServiceStores.Item1 == 0 && _deliveryServiceStores.Item2 == null ||
                _deliveryServiceStores.Item2 == null ||
                _deliveryServiceStores.Item2.All(x => x.ClosedByReason))
            {
                await DialogServices.DisplayAlertAsync("Location(s) not available",
                    $"There are no locations available currently for {SelectedOrderType}.  Please try again later", DefaultErrorOkButton);
                IsConfiguringAddressType = false;
                return;
            }

            // Asks for the address type, prefilled with the street and city. Cancelling stops the
            // flow.
            var addressConfigured = await new Orders.Views.AddressTypeDialog()
                .Configure(SelectedDeliveryLocation.StreetAddress, SelectedDeliveryLocation.City, null);
            if (!addressConfigured.Successed)
            {
                IsConfiguringAddressType = false;
                return;
            }

            _addressType = addressConfigured;

            await ProcessAddressStores(_deliveryServiceStores, SelectedDeliveryLocation);
        }

        /// <summary>
        /// Finishes a delivery choice: it picks the store, checks the order time, saves the store
        /// and address, and opens the menu.
        /// </summary>
        private async Task ProcessAddressStores((int, List<StoreItemData>) locations, DeliveryAddress address)
        {
            StoreItemData store;

            // With exactly one store there is no need to ask, so it is taken directly.
            if (locations.Item2 != null && locations.Item2.Count == 1)
            {
                store = locations.Item2.First();
            }
            else
            {
                IsConfiguringAddressType = true;
                var selectStore = await new Orders.Views.StoreSelectionDialog()
                    .SelectStore(locations.Item2.ToList());
                if (!selectStore.Succeeded)
                {
                    IsConfiguringAddressType = false;
                    return;
                }

                // The chosen store is looked up again in the list, so the instance carrying the
                // delivery block status is the one used.
                store = locations.Item2.First(x => x.LocationGuid == selectStore.Store.LocationGuid);
            }

            // Requires the store to have a delivery quote time. First throws if it has none.
            var deliveryOrderType = store.QuoteTimes.First(x => x.OrderType == (int)OrderType.Delivery);
            // A false result, for example a declined or failed order time check, aborts before
            // anything is saved.
            if (!await SetTimedOrder(store, true, $"{address.StreetAddress}, {address.City} {address.StateName}", deliveryOrderType))
            {
                IsConfiguringAddressType = false;
                return;
            }

            // Saving a new store clears the session's payments and removed discounts.
            StorageServices.SetStore(store, SelectedOrderType);
            SessionServices.ClearPayments();
            SessionServices.ClearRemovedDiscounts();

            if (_addressType != null)
            {
                address.Unit = _addressType.Unit;
                address.Name = address.CompanyName = _addressType.AddressName;
                address.AddressType = _addressType.AddressType;
            }

            // The address takes the block id of the first accepted location, plus the coordinate
            // and taxes from the chosen store's block status.
            address.StreetBlockId = locations.Item1;
            address.MapCoordinate = store.DeliveryAddressStatus?.MapCoordinate;
            address.Taxes = store.DeliveryAddressStatus?.Taxes;

            StorageServices.DeliveryAddress = address;

            // An absolute path, so the navigation stack is rebuilt with the menu page.
            await NavigationService.NavigateAsync("/RootMasterDetailViewModel/NavigationPage/NewStoreMenuViewModel");
        }

        /// <summary>
        /// The map is built for one order type, so another type replaces it with a new map.
        /// </summary>
        private async Task OnChangeOrderType()
        {
            var orderType = await new Orders.Views.SelectOrderTypeDialog().ChooseOrderType();
            // Picking the current order type again keeps this map.
            if (orderType == SelectedOrderType)
            {
                return;
            }

            var parameters = await ParametersFor(orderType);
            if (parameters != null)
            {
                // The relative path replaces this page with a new map instead of stacking one
                // more.
                await NavigationService.NavigateAsync("../" + nameof(SelectStoreMapViewModel), parameters);
            }
        }

        /// <summary>
        /// Reopens the address search with the current delivery location to edit.
        /// </summary>
        private async Task OnEditAddress()
        {
            var parameters = new NavigationParameters
            {
                { "EditAddress", SelectedDeliveryLocation },
                { "HasFavorites", HasFavorites },
                { "Addresses", Addresses },
                { "FromSearchBar", true }
            };

            await NavigationService.NavigateAsync(nameof(SearchAddressViewModel), parameters, false, true);
        }

        /// <summary>
        /// Builds one pin per filtered store at the store's coordinates. Each pin carries its store
        /// so the click handler can select it.
        /// </summary>
        private void CreatePins()
        {
            var pins = new List<CustomMapPin>();
            foreach (var store in _allStores)
            {
                var customPin = new CustomMapPin
                {
                    Address = store.Address,
                    Name = store.DivisionName,
                    Label = store.DivisionName,
                    PinType = PinType.Pickup,
                    Position = new Xamarin.Forms.Maps.Position(store.Latitude, store.Longitude),
                    Store = store,
                };
                customPin.CustomMarkerClicked += Store_MarkerClicked;
                customPin.DeselectPinEvent += DeselectStore;

                pins.Add(customPin);
            }

            _allPins = pins;
        }

        /// <summary>
        /// A pin is matched to the selection by DivisionName. Only the pin of the selected store
        /// clears the selection.
        /// </summary>
        private void DeselectStore(object sender, EventArgs e)
        {
            var pin = sender as CustomMapPin;
            if (pin != null)
            {
                if (pin.Name == SelectedStore?.DivisionName)
                {
                    SelectedStore = null;
                }
            }
        }

        /// <summary>
        /// Delivery starts with no pins and may get one location pin from SetUserLocation. Pickup
        /// and dine-in show every store pin.
        /// </summary>
        private async Task SetMapPins()
        {
            switch (SelectedOrderType)
            {
                case OrderType.Delivery:
                    Stores = new ObservableCollection<CustomMapPin>();
                    await SetUserLocation();
                    break;

                case OrderType.DineIn:
                case OrderType.Pickup:
                    Stores = new ObservableCollection<CustomMapPin>(_allPins);
                    break;
            }
        }

        /// <summary>
        /// A delivery location that is already selected and has a position takes precedence.
        /// Otherwise the device location is reverse-geocoded and looked up as a street.
        /// </summary>
        private async Task SetUserLocation()
        {
            if (SelectedDeliveryLocation != null)
            {
                if (SelectedDeliveryLocation.Position != null)
                {
                    var pins = new ObservableCollection<CustomMapPin>();
                    var pin = new CustomMapPin
                    {
                        Label = SelectedDeliveryLocation.StreetName,
                        Name = SelectedDeliveryLocation.StreetName,
                        PinType = PinType.Location,
                        Position = new Xamarin.Forms.Maps.Position(SelectedDeliveryLocation.Position.Latitude, SelectedDeliveryLocation.Position.Longitude)
                    };
                    pins.Add(pin);

                    Stores = pins;
                    SkipNextCenter = true;
                    MoveAndSelectPinCommand?.Execute(pin);

                    _hasLocationPreselected = true;
                }
            }
            else if (UserLocation != null)
            {
                DeliveryAddress geoAddress = await LocationHelper.GetInverseGeolocation(UserLocation);
                // An address without a house number that matches the regex cannot be looked up. In
                // that case the search is forced even when favourites exist.
                if (geoAddress == null || geoAddress.Number == null || !RegexHelper.MatchAddressNumber(geoAddress.Number))
                {
                    _mustSearchAddress = true;
                    return;
                }

                var addressResult = await ExecuteBlocking<string, string, AddressData>(LookupServices.Address, geoAddress.Number, geoAddress.StreetName);
                if (addressResult.Succeeded)
                {
                    var addressList = addressResult.Result.Streets;

                    // The street is accepted only if its city and postal code match the
                    // reverse-geocoded ones.
                    var currentStreet = addressList.FirstOrDefault(x =>
                        x.City == geoAddress.City && x.PostalZip == geoAddress.PostalZip);
                    if (currentStreet != null)
                    {
                        await PreselectServiceStores(currentStreet);

                        // In practice this holds exactly when Item2 is not null, because Item1 is
                        // only set together with a list.
                        if ((_deliveryServiceStores.Item1 != 0 || _deliveryServiceStores.Item2 != null) && _deliveryServiceStores.Item2 != null)
                        {
                            var quoteTime = _deliveryServiceStores.Item2.Where(x => x.IsOpen).SelectMany(x => x.QuoteTimes)
                                .FirstOrDefault(x => x.OrderType == (int)OrderType.Delivery);
                            bool storeIsOpen = _deliveryServiceStores.Item2.Any(x => x.IsOpen);

                            var deliveryAddress = currentStreet.ToDeliveryAddress();
                            deliveryAddress.QuoteTime = quoteTime;
                            deliveryAddress.IsStoreOpen = storeIsOpen;
                            // Uses the reverse-geocoded position rather than the lookup's
                            // coordinates.
                            deliveryAddress.Position = geoAddress.Position;

                            SetUserLocationOnMap(deliveryAddress);

                            _hasLocationPreselected = true;
                        }
                    }
                    else if (!HasFavorites)
                    {
                        _mustSearchAddress = true;
                    }
                }
                else if (!HasFavorites)
                {
                    _mustSearchAddress = true;
                }
            }
        }

        /// <summary>
        /// Replaces the map's pins with one location pin and moves the map to it. The address is
        /// stored as SelectedDeliveryLocation last.
        /// </summary>
        private void SetUserLocationOnMap(DeliveryAddress address)
        {
            var pins = new ObservableCollection<CustomMapPin>();
            var pin = new CustomMapPin
            {
                Label = address.StreetAddress,
                Name = address.StreetAddress,
                Position = new Xamarin.Forms.Maps.Position(address.Position.Latitude, address.Position.Longitude),
                PinType = PinType.Location
            };
            pins.Add(pin);

            Stores = pins;
            SkipNextCenter = true;
            MoveAndSelectPinCommand?.Execute(pin);

            SelectedDeliveryLocation = address;
        }

        /// <summary>
        /// Keeps only stores that allow the current order type online. It updates the lookup's
        /// store objects in place with schedules, quote times and distance.
        /// </summary>
        private void BuildStores(StoresData storeData)
        {
            var list = new List<StoreItemData>();
            foreach (var store in storeData.Stores)
            {
                if (SelectedOrderType == OrderType.Delivery && !store.DeliveryAllowOnline)
                {
                    continue;
                }

                if (SelectedOrderType == OrderType.Pickup && !store.PickupAllowOnline)
                {
                    continue;
                }

                if (SelectedOrderType == OrderType.DineIn && !store.DineInAllowOnline)
                {
                    continue;
                }

                // Schedules are attached by id. A missing id leaves the schedule null.
                store.PickupSchedule = _storeLookup.Schedules.FirstOrDefault(x => x.Id == store.PickupScheduleId);
                store.DineInSchedule = _storeLookup.Schedules.FirstOrDefault(x => x.Id == store.DineInScheduleId);
                store.DeliverySchedule = _storeLookup.Schedules.FirstOrDefault(x => x.Id == store.DeliveryScheduleId);
                // Keeps the holiday schedules whose Id appears in the store's holiday schedule
                // list.
                store.HolidaySchedulesData = _storeLookup.HolidaySchedules.Where(
                    x => store.HolidaySchedules.Any(y => x.Id == y)).ToList();

                store.UpdateQuoteTime(store.QuoteTimes, SelectedOrderType);
                store.UpdateStoreSchedule(SelectedOrderType);

                // Distance in miles from the user location, or 0 when there is none, so the
                // nearest-store choice falls back to list order.
                double distance = UserLocation != null ? Location.CalculateDistance(UserLocation, new Location((double)store.Latitude, (double)store.Longitude), DistanceUnits.Miles) : 0;
                store.Distance = distance;

                list.Add(store);
            }
            _allStores = list;
        }

        private async Task GetUserLocation()
        {
            UserLocation = await LocationHelper.GetUserLocation();
        }

        /// <summary>
        /// Selects a favourite address: it refuses a closed store and re-looks up the street. A
        /// match is sent through the same path as a confirmed delivery location.
        /// </summary>
        private async Task OnSelectAddress(object param)
        {
            if (param is Address address)
            {
                if (address.ClosedByReason)
                {
                    await DialogServices.DisplayAlertAsync("Temporarily Closed", $"The selected address is serviced by the {address.ServicedBy} store which is {address.ClosedReason}", DefaultErrorOkButton);
                    return;
                }

                // Splits off the first word as the number. "123 Main St" gives "123" and "Main
                // St". A lone "123" gives Min(4, 3) = 3 and an empty name. A leading space gives
                // an empty number and the whole string as the name.
                var streetNumber = address.PrimaryAddress.Split(' ')[0];
                var streetName = address.PrimaryAddress.Substring(streetNumber.Length > 0 ? Math.Min(streetNumber.Length + 1, address.PrimaryAddress.Length) : 0);

                var searchResult = await ExecuteBackground<string, string, AddressData>(LookupServices.Address, streetNumber, streetName);
                if (!searchResult.Succeeded)
                {
                    return;
                }

                // Picks the street served by the favourite's store. If no street matches, it
                // returns without a message.
                var newAddress = searchResult.Result.Streets.FirstOrDefault(
                    x => x.Locations.Any(y => y.LocationGuid == address.LocationGuid));

                if (newAddress == null)
                {
                    return;
                }

                await PreselectServiceStores(newAddress);

                // Saved details that the lookup does not return are copied onto the new address
                // before processing.
                if (_deliveryServiceStores.Item1 != 0 || _deliveryServiceStores.Item2 != null)
                {
                    var deliveryAddress = newAddress.ToDeliveryAddress();
                    deliveryAddress.Unit = address.Unit;
                    deliveryAddress.Area = address.Area;
                    deliveryAddress.CompanyName = address.CompanyName;
                    deliveryAddress.DeliveryNote = address.DeliveryNote;

                    await ProcessAddressStores(_deliveryServiceStores, deliveryAddress);
                }
                else
                {
                    await DialogServices.DisplayAlertAsync("Location(s) not available",
                        $"There are no locations available currently for {SelectedOrderType}.  Please try again later", DefaultErrorOkButton);
                }
            }
        }

        private async Task OnSelectFavoriteStore(object param)
        {
            if (param is StoreItemData store)
            {
                await SelectStore(store, SelectedOrderType);
            }
        }

        /// <summary>
        /// A successful result that carries a message is shown as an error. Plain success reloads
        /// the favourites in the background, and a failure does nothing.
        /// </summary>
        private async Task OnRemoveFavoriteStore(object param)
        {
            if (param is StoreItemData store)
            {
                var result = await ExecuteBlocking(AccountServices.RemoveFavoriteStore, StorageServices.UserGuid, store.LocationGuid);

                if (result != null && result.Succeeded && result.Result != null && !string.IsNullOrEmpty(result.Result.Message))
                {
                    await DialogServices.DisplayAlertAsync(DefaultErrorTitle, result.Result.Message, DefaultErrorOkButton);
                }
                else if (result.Succeeded)
                {
                    await ExecuteBackground(SetFavorites);
                }
            }
        }

        /// <summary>
        /// Follows the same result handling as OnRemoveFavoriteStore, for a saved address removed
        /// by its Id.
        /// </summary>
        private async Task OnRemoveFavoriteAddress(object param)
        {
            if (param is Address address)
            {
                var result = await ExecuteBlocking(AccountServices.RemoveFavoriteAddress, StorageServices.UserGuid, address.Id);

                if (result != null && result.Succeeded && result.Result != null && !string.IsNullOrEmpty(result.Result.Message))
                {
                    await DialogServices.DisplayAlertAsync(DefaultErrorTitle, result.Result.Message, DefaultErrorOkButton);
                }
                else if (result.Succeeded)
                {
                    await ExecuteBackground(SetFavorites);
                }
            }
        }

        #endregion
    }
}
