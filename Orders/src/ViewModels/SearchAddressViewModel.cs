/*
 * Backs an address search page that offers street lookups as the user types and, when passed in, a
 * list of favorite addresses. Each change of SearchString is split into a street number and name
 * and, if it matches the address pattern, a lookup is queued on a 300 ms timer; a non-matching
 * entry stops the pending lookup and clears the results. Picking a street or a favorite navigates
 * back with IsAddressSelected and the chosen item. Removing a favorite is recorded so
 * OnNavigatedFrom can report it on back navigation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Orders.Api.Data;
using Orders.Models;
using Orders.Views;
using Prism.Common;
using Prism.Navigation;
using Shared;

namespace Orders.ViewModels
{
    public class SearchAddressViewModel : ViewModelBase
    {
        public SearchAddressViewModel(INavigationService navigationService) : base(
            navigationService)
        {
            SelectAddressCommand = new XCommand(OnSelectAddress);
            ShowAddressHintCommand = new XCommand(OnShowAddressHint);
            SelectFavoriteAddressCommand = new XCommand(OnSelectFavoriteAddress);
            RemoveFavoriteAddressCommand = new XCommand(OnRemoveFavoriteAddress);
        }

        #region Bindings

        private string _searchString;
        private IEnumerable<StreetData> _addresses;
        private bool _hasFavorites;
        private ObservableCollection<Address> _favoriteAddresses;
        private bool _defaultFavoriteTab;

        /// <summary>
        /// Every actual change starts SearchAddress, including the value prefilled from EditAddress
        /// in OnInitialize.
        /// </summary>
        public string SearchString
        {
            get => _searchString;
            set
            {
                if (SetProperty(ref _searchString, value))
                {
                    SearchAddress(_searchString);
                }
            }
        }

        public bool HasFavorites
        {
            get => _hasFavorites;
            set => SetProperty(ref _hasFavorites, value);
        }

        public ObservableCollection<Address> FavoriteAddresses
        {
            get => _favoriteAddresses;
            set => SetProperty(ref _favoriteAddresses, value);
        }

        public IEnumerable<StreetData> Addresses
        {
            get => _addresses;
            set => SetProperty(ref _addresses, value);
        }

        public bool DefaultFavoriteTab
        {
            get => _defaultFavoriteTab;
            set => SetProperty(ref _defaultFavoriteTab, value);
        }

        #endregion

        #region Overrides

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            // The removal flag is reported only when leaving by going back.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                parameters.Add("FavoriteAddressRemoved", _favoriteAddressRemoved);
            }

            base.OnNavigatedFrom(parameters);
        }

        protected override void OnInitialize(INavigationParameters parameters)
        {
            // A missing key leaves fromSearchBar false.
            parameters.TryGetValue("FromSearchBar", out bool fromSearchBar);

            if (parameters.TryGetValue("EditAddress", out DeliveryAddress editAddress))
            {
                SearchString = $"{editAddress.Number} {editAddress.StreetName}";
            }

            // Favorites are loaded only when both HasFavorites and a non-empty Addresses list are
            // passed; HasFavorites itself still takes the passed value.
            if (parameters.TryGetValue("HasFavorites", out bool hasFavorites) && parameters.TryGetValue("Addresses", out List<Address> addresses))
            {
                if (addresses != null && addresses.Count > 0)
                {
                    HasFavorites = hasFavorites;
                    FavoriteAddresses = new ObservableCollection<Address>(addresses);
                }
            }

            // The favorites tab is the default only when the page was not opened from the search
            // bar and favorites were loaded.
            DefaultFavoriteTab = !fromSearchBar && HasFavorites;
        }

        #endregion

        #region Commands

        public ICommand SelectAddressCommand { get; }

        public ICommand SelectFavoriteAddressCommand { get; }

        public ICommand ShowAddressHintCommand { get; }

        public ICommand RemoveFavoriteAddressCommand { get; }

        private XTimer _timer;
        private bool _favoriteAddressRemoved;
        private bool _searching;

        private async Task OnSelectFavoriteAddress(object param)
        {
            if (param is Address favoriteAddress)
            {
                var parameters = new NavigationParameters{
                    { "IsAddressSelected", true },
                    { "FavoriteAddress", favoriteAddress }
                };

                await NavigationService.GoBackAsync(parameters);
            }
        }

        private async Task OnSelectAddress(object param)
        {
            if (param is StreetData address)
            {
                var parameters = new NavigationParameters{
                    { "IsAddressSelected", true },
                    { "Address", address }
                };

                await NavigationService.GoBackAsync(parameters);
            }
        }

        private Task OnShowAddressHint()
        {
            return AddressHintDialog.ShowAddressHint();
        }

        private async Task OnRemoveFavoriteAddress(object param)
        {
            if (param is Address address)
            {
                // A response with a non-empty message is shown as an error and the list is left as
                // it is; on a plain success the item leaves the observable collection and
                // _favoriteAddressRemoved is set for OnNavigatedFrom.
                var result = await ExecuteBlocking(AccountServices.RemoveFavoriteAddress, StorageServices.UserGuid, address.Id);
                if (result != null && result.Succeeded && result.Result != null && !string.IsNullOrEmpty(result.Result.Message))
                {
                    await DialogServices.DisplayAlertAsync(DefaultErrorTitle, result.Result.Message, DefaultErrorOkButton);
                }
                else if (result.Succeeded)
                {
                    FavoriteAddresses.Remove(address);
                    _favoriteAddressRemoved = true;
                }
            }
        }

        private void SearchAddress(string address)
        {
            // Invalid input clears _searching as well as finishing the timer, so a lookup already
            // in flight drops its result in DoSearch.
            var streetNameSearch = address.Trim();
            if (!RegexHelper.MatchAddress(streetNameSearch))
            {
                _searching = false;
                _timer?.Finish();
                Addresses = null;
                return;
            }

            // The first space-separated token is the number and the rest is the street, e.g. "123
            // Main St" gives "123" and "Main St".
            var streetNumber = streetNameSearch.Split(' ')[0].Trim();
            var streetName = streetNameSearch.Substring(streetNumber.Length + 1).Trim();

            DelayedSearch(streetNumber, streetName);
        }

        private async Task DoSearch(string number, string street)
        {
            var result = await ExecuteBackground(LookupServices.Address, number, street);

            if (result.Succeeded)
            {
                // Results are applied only while _searching is still set, so a reply that arrives
                // after the input stopped matching does not bring back stale streets.
                if (_searching)
                {
                    Addresses = result.Result.Streets;
                }
            }
        }

        private void DelayedSearch(string number, string street)
        {
            _searching = true;
            _timer?.Finish();
            // Finish is called on any earlier timer and a new 300 ms timer is started carrying the
            // latest number and street.
            _timer = new XTimer(TimeSpan.FromMilliseconds(300), () => DoSearch(number, street));
            _timer.Start();
        }

        #endregion
    }
}
