/*
 * Lets the user pick a street on a search page and submit it as a new account address. The search
 * command opens the search page; when the user comes back, OnNavigatedTo copies the returned
 * street into _address and the selection flag. Confirming builds the address from _address, sends
 * it through ExecuteBlocking, and goes back only on a success that carries no message.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Orders.Api.Data;
using Prism.Common;
using Prism.Events;
using Prism.Navigation;
using Prism.Services.Dialogs;
using Shared;
using Xamarin.Essentials;
using Xamarin.Forms.Maps;

namespace Orders.ViewModels
{
    public class NewAddressViewModel : ViewModelBase
    {
        private bool _isAddressSelected;
        private readonly Geocoder _geocoder;

        public NewAddressViewModel(INavigationService navigationService) : base(
            navigationService)
        {
            _geocoder = new Geocoder();

            // The command argument is ignored. The chosen street does not come back as a return
            // value: it arrives later in OnNavigatedTo, when the navigation mode is Back.
            SearchAddressCommand = new XCommand(async x => { await NavigationService.NavigateAsync(nameof(SearchAddressViewModel)); });
            ConfirmAddressCommand = new XCommand(OnConfirmAddress);
        }

        #region Bindings

        private List<CustomMapPin> _selectedAddress;

        public bool IsAddressSelected
        {
            get => _isAddressSelected;
            set => SetProperty(ref _isAddressSelected, value);
        }

        public bool IsDefaultAddress
        {
            get => _isDefaultAddress;
            set => SetProperty(ref _isDefaultAddress, value);
        }

        public List<CustomMapPin> SelectedAddress
        {
            get => _selectedAddress;
            set => SetProperty(ref _selectedAddress, value);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Holds the last street sent back by the search page, and stays null until one arrives.
        /// </summary>
        private StreetData _address;
        private bool _isDefaultAddress;

        /// <summary>
        /// The selection is read only when returning from the search page. "IsAddressSelected" and
        /// "Address" are the keys that page sends back.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                if (parameters.TryGetValue("IsAddressSelected", out bool isAddressSelected)) IsAddressSelected = isAddressSelected;
                // If a key is missing, the field keeps its old value. An earlier selection
                // therefore survives a return that carries no address.
                if (parameters.TryGetValue("Address", out StreetData address)) _address = address;
            }
        }

        protected override async Task OnInitializeAsync(INavigationParameters parameters)
        {
        }

        #endregion

        #region Commands

        public ICommand SearchAddressCommand { get; }

        public ICommand ConfirmAddressCommand { get; }

        private async Task OnConfirmAddress()
        {
            // With no street picked, the street, city and state are null. The country is always
            // "USA".
            var address = new UserAddressData
            {
                StreetAddress = _address?.Address,
                City = _address?.City,
                CountryName = "USA",
                StateName = _address?.ProvinceState
            };

            var result = await ExecuteBlocking(AccountServices.SubmitAddress, address);
            // A message in the result counts as a rejection: it is shown and the user stays on
            // this page, as after a failed request.
            if (result != null && result.Succeeded && result.Result != null && !string.IsNullOrEmpty(result.Result.Message))
            {
                await DialogServices.DisplayAlertAsync(DefaultErrorTitle, result.Result.Message, DefaultErrorOkButton);
            }
            else if (result.Succeeded)
            {
                // Only reached when the request succeeded and returned no message. If Succeeded is
                // false, this method shows no alert and the page stays open.
                await NavigationService.GoBackAsync();
            }

        }

        #endregion

    }
}
