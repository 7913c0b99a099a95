using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Events;
using Prism.Navigation;
using Shared;
using Xamarin.Essentials;

namespace Orders.ViewModels
{
    /// <summary>
    /// Guest home. An order type opens the store or address choice for that type; login opens the
    /// sign-in page.
    /// </summary>
    public class WelcomeViewModel : ViewModelBase
    {
        #region Fields

        private string _backgroundImage;
        private string _currentVersion;
        private bool _displayDelivery;
        private bool _displayPickup;
        private bool _displayDineIn;

        #endregion

        #region Constructors

        public WelcomeViewModel(INavigationService navigationService, IEventAggregator eventAggregator)
            : base(navigationService, eventAggregator)
        {
            DeliveryCommand = new XCommand(() => OnSelectOrderType(OrderType.Delivery));
            PickupCommand = new XCommand(() => OnSelectOrderType(OrderType.Pickup));
            DineInCommand = new XCommand(() => OnSelectOrderType(OrderType.DineIn));
            LoginCommand = new XCommand(OnLogin);
        }

        #endregion

        #region Commands

        public ICommand DeliveryCommand { get; }
        public ICommand PickupCommand { get; }
        public ICommand DineInCommand { get; }
        public ICommand LoginCommand { get; }

        #endregion

        #region Properties

        public string BackgroundImage
        {
            get => _backgroundImage;
            set => SetProperty(ref _backgroundImage, value);
        }

        public string CurrentVersion
        {
            get => _currentVersion;
            set => SetProperty(ref _currentVersion, value);
        }

        public bool DisplayDelivery
        {
            get => _displayDelivery;
            set => SetProperty(ref _displayDelivery, value);
        }

        public bool DisplayPickup
        {
            get => _displayPickup;
            set => SetProperty(ref _displayPickup, value);
        }

        public bool DisplayDineIn
        {
            get => _displayDineIn;
            set => SetProperty(ref _displayDineIn, value);
        }

        /// <summary>
        /// The tablet page hides its login link for a signed-in user. Bindings need a property, so
        /// this wraps the static check of the base class.
        /// </summary>
        public new bool IsUserSigned => ViewModelBase.IsUserSigned();

        #endregion

        #region Methods

        protected override void OnInitialize(INavigationParameters parameters)
        {
            // The splash picks the image and loads the settings before it navigates here.
            BackgroundImage = SessionServices.WelcomeImage;
            CurrentVersion = VersionTracking.CurrentBuild;

            var settings = SessionServices.GlobalSettings;
            DisplayDelivery = settings.DisplayDelivery;
            DisplayPickup = settings.DisplayPickup;
            DisplayDineIn = settings.DisplayDineIn;
        }

        /// <summary>
        /// Opens the store map for the chosen type without storing it; the type is stored with the
        /// store once one is picked. The map uses the user's location when it is shared (see
        /// SelectStoreMapViewModel.ParametersFor).
        /// </summary>
        private async Task OnSelectOrderType(OrderType orderType)
        {
            var parameters = await SelectStoreMapViewModel.ParametersFor(orderType);
            if (parameters != null)
            {
                await NavigationService.NavigateAsync(nameof(SelectStoreMapViewModel), parameters);
            }
        }

        /// <summary>
        /// Opened modally with no flags, so a successful login goes on to the logged-in home.
        /// </summary>
        private async Task OnLogin()
        {
            await NavigationService.NavigateAsync(nameof(LoginViewModel), null, true, true);
        }

        #endregion
    }
}
