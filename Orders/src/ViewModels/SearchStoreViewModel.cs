/*
 * Drives the store search page, listing the stores received by navigation in order of distance.
 * Typing filters them by name, city, province and postal code. Text that matches a zipcode instead
 * re-ranks every store by its distance from that zipcode's coordinates. Selecting a store passes
 * it to the base class's SelectStore together with the order type received on navigation. Removing
 * a favorite asks the account service first, and only then updates the local list.
 */
using Orders.Api.Data;
using Orders.Services;
using Prism.Events;
using Prism.Navigation;
using Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;

namespace Orders.ViewModels
{
    public class SearchStoreViewModel : SelectStoreViewModelBase
    {
        #region Private properties
        private string _searchString;
        /// <summary>
        /// The full store list from navigation, sorted by distance. Every search starts from it,
        /// and it stays null when navigation passed no stores.
        /// </summary>
        private IEnumerable<StoreItemData> _allStores;
        private bool _isSearchFocused;
        private string _orderTypeText;
        private OrderType _orderType;
        private IEnumerable<StoreItemData> _stores;

        private bool _hasFavorites;
        private List<StoreItemData> _favoriteStores;
        private bool _defaultFavoriteTab;
        #endregion Private properties

        #region Constructors
        public SearchStoreViewModel(INavigationService navigationService, IEventAggregator eventAggregator)
           : base(navigationService, eventAggregator)
        {
            SelectStoreCommand = new XCommand(OnSelectStore);
            RemoveFavoriteStoreCommand = new XCommand(OnRemoveFavoriteStore);
        }
        #endregion Constructors

        #region Commands
        /// <summary>
        /// Select Store command
        /// </summary>
        public ICommand SelectStoreCommand { get; }

        /// <summary>
        /// Remvoe Favorite Store command
        /// </summary>
        public ICommand RemoveFavoriteStoreCommand { get; }
        #endregion Commands

        #region Bindable properties
        /// <summary>
        /// The stores that match the selected order type
        /// </summary>
        public IEnumerable<StoreItemData> Stores
        {
            get => _stores;
            set => SetProperty(ref _stores, value);
        }

        /// <summary>
        /// Text to search for stores
        /// </summary>
        public string SearchString
        {
            get => _searchString;
            set
            {
                // SetProperty returns true only for a changed value, so repeating the same text
                // runs no search. SearchStore is not awaited; Stores is set when it finishes.
                if (SetProperty(ref _searchString, value))
                {
                    SearchStore(value);
                }
            }
        }

        /// <summary>
        /// Defines if the search textbox is focused
        /// </summary>
        public bool IsSearchFocused
        {
            get => _isSearchFocused;
            set => SetProperty(ref _isSearchFocused, value);
        }

        /// <summary>
        /// The current selected order type in string format
        /// </summary>
        public string OrderTypeText
        {
            get => _orderTypeText;
            set => SetProperty(ref _orderTypeText, value);
        }

        /// <summary>
        /// Has Favorites
        /// </summary>
        public bool HasFavorites
        {
            get => _hasFavorites;
            set => SetProperty(ref _hasFavorites, value);
        }

        /// <summary>
        /// Favorite Stores
        /// </summary>
        public List<StoreItemData> FavoriteStores
        {
            get => _favoriteStores;
            set => SetProperty(ref _favoriteStores, value);
        }

        /// <summary>
        /// Default Favorite Tab
        /// </summary>
        public bool DefaultFavoriteTab
        {
            get => _defaultFavoriteTab;
            set => SetProperty(ref _defaultFavoriteTab, value);
        }
        #endregion Bindable properties

        #region Methods
        /// <summary>
        /// Called when view model is navigated to.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            IsSearchFocused = true;
            // SetProperty raises nothing when the value is already true, so the explicit raise
            // makes the view react to focus on every arrival.
            RaisePropertyChanged(nameof(IsSearchFocused));
            RaisePropertyChanged(nameof(Stores));
        }

        /// <summary>
        /// Initializes the <see cref="ViewModelBase" />
        /// </summary>
        protected override void OnInitialize(INavigationParameters parameters)
        {
            base.OnInitialize(parameters);

            // A missing key leaves its default: false for the flags and null for the lists and
            // location.
            parameters.TryGetValue("FromSearchBar", out bool openFromSearchBar);
            parameters.TryGetValue("UserLocation", out Location userLocation);
            parameters.TryGetValue("Stores", out List<StoreItemData> stores);
            parameters.TryGetValue("HasFavorites", out bool hasFavorites);
            parameters.TryGetValue("FavoriteStores", out List<StoreItemData> favoriteStores);

            parameters.TryGetValue<OrderType>("OrderType", out _orderType);
            SelectedOrderType = _orderType;

            HasFavorites = hasFavorites;
            FavoriteStores = favoriteStores;
            OrderTypeText = _orderType.ToString();
            // Opening from the search bar shows the search results; any other entry starts on the
            // favorites tab.
            DefaultFavoriteTab = !openFromSearchBar;

            if (stores != null)
            {
                // Sorted by ascending Distance, the value carried by each store when it was
                // received.
                _allStores = stores.OrderBy(x => x.Distance);
                Stores = _allStores;
            }
        }

        private async Task OnSelectStore(object param)
        {
            if (param is StoreItemData selectedStore)
            {
                await SelectStore(selectedStore, _orderType);
            }
        }

        /// <summary>
        /// Method to get the stores by updating the list and assigning to them the distance
        /// </summary>
        private async Task<List<StoreItemData>> GetStoresByDistance(string zipcode)
        {
            // The zipcode is looked up on a background call; a failed lookup makes this method
            // return null.
            var realCoordenates = await ExecuteBackground<string, Location>(LookupServices.ZipcodeLocation, zipcode);

            if (realCoordenates.Succeeded)
            {
                var location = realCoordenates.Result;

                // A latitude or longitude of exactly 0 is treated as no location, so null is
                // returned.
                if (location.Latitude != 0 && location.Longitude != 0)
                {
                    foreach (var store in _allStores)
                    {
                        var distance = DistanceHelper.Distance(location.Latitude, store.Latitude, location.Longitude, store.Longitude);
                        // This overwrites Distance on the store objects inside _allStores, so
                        // later filtering sees the new distances too.
                        store.Distance = distance;
                    }

                    return _allStores.OrderBy(x => x.Distance).ToList();
                }
            }

            return null;
        }

        private async Task SearchStore(string text)
        {
            // Null or empty text restores the full distance-sorted list.
            var localStores = _allStores;
            if (!string.IsNullOrEmpty(text))
            {
                var trimmed = text.Trim();
                if (RegexHelper.MatchZipcode(trimmed))
                {
                    // A zipcode match shows all stores re-ranked by distance, not a filtered
                    // subset; a failed lookup sets Stores to null.
                    localStores = await GetStoresByDistance(trimmed);
                }
                else
                {
                    // Substring match that ignores case and skips null fields; e.g. "spr" matches
                    // a store whose City is "Springfield".
                    localStores = localStores.Where(s =>
                        (s.DivisionName != null && s.DivisionName.IndexOf(trimmed, StringComparison.InvariantCultureIgnoreCase) != -1) ||
                        (s.City != null && s.City.IndexOf(trimmed, StringComparison.InvariantCultureIgnoreCase) != -1) ||
                        (s.ProvinceState != null && s.ProvinceState.IndexOf(trimmed, StringComparison.InvariantCultureIgnoreCase) != -1) ||
                        (s.PostalZip != null && s.PostalZip.IndexOf(trimmed, StringComparison.InvariantCultureIgnoreCase) != -1));
                }
            }

            Stores = localStores;
        }

        private async Task OnRemoveFavoriteStore(object param)
        {
            if (param is StoreItemData store)
            {
                var result = await ExecuteBlocking<string, string, ResultMessageData>(AccountServices.RemoveFavoriteStore, StorageServices.UserGuid, store.LocationGuid);

                // A non-empty message in a succeeded result is shown as an error, and the store
                // stays in the favorites list.
                if (result != null && result.Succeeded && result.Result != null && !string.IsNullOrEmpty(result.Result.Message))
                {
                    await DialogServices.DisplayAlertAsync(DefaultErrorTitle, result.Result.Message, DefaultErrorOkButton);
                }
                else if (result.Succeeded)
                {
                    FavoriteStores.Remove(store);
                    // List.Remove raises no notification and the list reference is unchanged, so
                    // the change is raised by hand.
                    RaisePropertyChanged(nameof(FavoriteStores));
                }
            }
        }
        #endregion Methods
    }
}
