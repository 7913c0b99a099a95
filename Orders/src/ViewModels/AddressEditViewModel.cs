using System.Threading.Tasks;
using System.Windows.Input;
using Orders.Api.Data;
using Prism.Events;
using Prism.Navigation;
using Shared;

namespace Orders.ViewModels
{
    /// <summary>
    /// Edits the street, suite, city, state and zip of a saved address (AddressEditPage) and saves
    /// it to the account. Opened with "Address" (a saved Shared.Address); without it the form
    /// saves a new address.
    /// </summary>
    public class AddressEditViewModel : ViewModelBase
    {
        #region Fields

        private Address _editAddress;
        private string _address;
        private string _suite;
        private string _city;
        private string _state;
        private string _zipcode;

        #endregion

        #region Constructors

        public AddressEditViewModel(INavigationService navigationService, IEventAggregator eventAggregator)
            : base(navigationService, eventAggregator)
        {
            SaveChangesCommand = new XCommand(OnSaveChanges);
        }

        #endregion

        #region Commands

        public ICommand SaveChangesCommand { get; }

        #endregion

        #region Properties

        public string Address
        {
            get => _address;
            set => SetProperty(ref _address, value);
        }

        public string Suite
        {
            get => _suite;
            set => SetProperty(ref _suite, value);
        }

        public string City
        {
            get => _city;
            set => SetProperty(ref _city, value);
        }

        public string State
        {
            get => _state;
            set => SetProperty(ref _state, value);
        }

        public string Zipcode
        {
            get => _zipcode;
            set => SetProperty(ref _zipcode, value);
        }

        #endregion

        #region Methods

        protected override void OnInitialize(INavigationParameters parameters)
        {
            if (parameters.TryGetValue("Address", out Address address))
            {
                _editAddress = address;
                Address = address.StreetAddress;
                Suite = address.Unit;
                City = address.City;
                State = address.StateName;
                Zipcode = address.PostalZip;
            }
        }

        private async Task OnSaveChanges()
        {
            if (string.IsNullOrWhiteSpace(Address) || string.IsNullOrWhiteSpace(City)
                || string.IsNullOrWhiteSpace(State) || string.IsNullOrWhiteSpace(Zipcode))
            {
                await DialogServices.DisplayAlertAsync(string.Empty, "Complete required fields", DefaultErrorOkButton);
                return;
            }

            if (!RegexHelper.MatchZipcode(Zipcode.Trim()))
            {
                await DialogServices.DisplayAlertAsync(string.Empty, "Please enter a valid zip code", DefaultErrorOkButton);
                return;
            }

            // The account saves addresses as new entries, so an edit is saved as a new address
            // and the old one is then deleted. Fields the form does not show are kept from the
            // old address; the street block is resolved again from the street.
            var address = new UserAddressData
            {
                StreetAddress = Address.Trim(),
                Unit = Suite?.Trim(),
                City = City.Trim(),
                StateName = State.Trim(),
                PostalZip = Zipcode.Trim(),
                CountryName = _editAddress?.CountryName ?? "USA",
                Area = _editAddress?.Area,
                CompanyName = _editAddress?.CompanyName,
                DeliveryNote = _editAddress?.DeliveryNote
            };

            var result = await ExecuteBlocking<UserAddressData, ResultMessageData>(AccountServices.SubmitAddress, address);
            // A message is the server refusing the address; the form stays for a correction.
            if (result != null && result.Succeeded && result.Result != null && !string.IsNullOrEmpty(result.Result.Message))
            {
                await DialogServices.DisplayAlertAsync(DefaultErrorTitle, result.Result.Message, DefaultErrorOkButton);
                return;
            }

            if (!result.Succeeded)
            {
                return;
            }

            if (_editAddress != null)
            {
                var deleted = await ExecuteBlocking<string, int, ResultMessageData>(AccountServices.DeleteAddress, StorageServices.UserGuid, _editAddress.Id);
                if (deleted != null && deleted.Succeeded && deleted.Result != null && !string.IsNullOrEmpty(deleted.Result.Message))
                {
                    await DialogServices.DisplayAlertAsync(DefaultErrorTitle, deleted.Result.Message, DefaultErrorOkButton);
                }
            }

            await NavigationService.GoBackAsync();
        }

        #endregion
    }
}
