using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Orders.Services.Events;
using Orders.Views;
using Prism.Events;
using Prism.Navigation;
using Shared;
using Xamarin.Essentials;

namespace Orders.ViewModels
{
    /// <summary>
    /// Home of a signed-in user: the order in progress, pending and unrated orders, a new order by
    /// type, and the account pages.
    /// </summary>
    public class WelcomeLoggedViewModel : ViewModelBase
    {
        #region Fields

        private string _username;
        private string _email;
        private string _mobilePhone;
        private string _currentVersion;
        private bool _displayDelivery;
        private bool _displayPickup;
        private bool _displayDineIn;
        private List<Order> _orders;
        private bool _hasOrderHistory;
        private int _orderHistoryCount;
        private bool _hasPayments;
        private bool _hasRewards;
        private bool _showRating;
        private int _ratingMode;

        /// <summary>
        /// Same rating window as the order history: rating on, mode not -1, a placed date, and
        /// fewer whole days than the mode since it was placed.
        /// </summary>
        private Func<OrderTemplate, bool> _canRate =>
            x =>
            {
                if (_showRating && _ratingMode != -1 && x.PlacedDate.HasValue)
                {
                    return (DateTime.Now.Date - x.PlacedDate.Value.Date).TotalDays < _ratingMode;
                }

                return false;
            };

        #endregion

        #region Constructors

        public WelcomeLoggedViewModel(INavigationService navigationService, IEventAggregator eventAggregator)
            : base(navigationService, eventAggregator, pageMessage: PageMessage.Home)
        {
            DeliveryCommand = new XCommand(() => OnSelectOrderType(OrderType.Delivery));
            PickupCommand = new XCommand(() => OnSelectOrderType(OrderType.Pickup));
            DineInCommand = new XCommand(() => OnSelectOrderType(OrderType.DineIn));
            ContinueOrderingCommand = new XCommand(OnContinueOrdering);
            CheckOrderStatusCommand = new XCommand(OnCheckOrderStatus);
            RateOrderCommand = new XCommand(OnRateOrder);
            OrderHistoryCommand = new XCommand(() => NavigateModal(nameof(OrderHistoryViewModel)));
            ContactCommand = new XCommand(() => NavigateModal(nameof(ContactViewModel)));
            PaymentMethodsCommand = new XCommand(() => Navigate(nameof(PaymentMethodViewModel)));
            BuddyCardCommand = new XCommand(() => Navigate(nameof(BuddyCardViewModel)));
            RewardsCommand = new XCommand(() => Navigate(nameof(RewardsViewModel)));
            ManageAccountCommand = new XCommand(() => Navigate(Xamarin.Forms.Device.Idiom == Xamarin.Forms.TargetIdiom.Tablet ? nameof(AccountViewModel) : nameof(ProfileViewModel)));
            LogoutCommand = new XCommand(OnLogout);
            RefreshCommand = new XCommand(OnRefresh);
        }

        #endregion

        #region Commands

        public ICommand DeliveryCommand { get; }
        public ICommand PickupCommand { get; }
        public ICommand DineInCommand { get; }
        public ICommand ContinueOrderingCommand { get; }
        public ICommand CheckOrderStatusCommand { get; }
        public ICommand RateOrderCommand { get; }
        public ICommand OrderHistoryCommand { get; }
        public ICommand ContactCommand { get; }
        public ICommand PaymentMethodsCommand { get; }
        public ICommand BuddyCardCommand { get; }
        public ICommand RewardsCommand { get; }
        public ICommand ManageAccountCommand { get; }
        public ICommand LogoutCommand { get; }
        public ICommand RefreshCommand { get; }

        #endregion

        #region Properties

        public string Username
        {
            get => _username;
            set => SetProperty(ref _username, value);
        }

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public string MobilePhone
        {
            get => _mobilePhone;
            set => SetProperty(ref _mobilePhone, value);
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
        /// The order being built (CurrentOrder), then pending orders (PendingOrder), then completed
        /// orders that can still be rated (CompletedOrder); OrderPendingTemplateSelector picks the
        /// card for each.
        /// </summary>
        public List<Order> Orders
        {
            get => _orders;
            set
            {
                SetProperty(ref _orders, value);
                RaisePropertyChanged(nameof(HasOrders));
            }
        }

        public bool HasOrders => Orders != null && Orders.Count > 0;

        public bool HasOrderHistory
        {
            get => _hasOrderHistory;
            set => SetProperty(ref _hasOrderHistory, value);
        }

        /// <summary>
        /// Number of pending orders, the same count the flyout's order history badge shows.
        /// </summary>
        public int OrderHistoryCount
        {
            get => _orderHistoryCount;
            set => SetProperty(ref _orderHistoryCount, value);
        }

        public bool HasPayments
        {
            get => _hasPayments;
            set => SetProperty(ref _hasPayments, value);
        }

        public bool HasRewards
        {
            get => _hasRewards;
            set => SetProperty(ref _hasRewards, value);
        }

        /// <summary>
        /// Buddy cards are kept per account and the card page can add the first one, so every
        /// signed-in user gets the entry.
        /// </summary>
        public bool UseBuddyCard => IsUserSigned();

        #endregion

        #region Methods

        protected override void OnInitialize(INavigationParameters parameters)
        {
            var user = StorageServices.UserData;
            Username = user?.UserName;
            Email = user?.Email;
            MobilePhone = user?.MobilePhone;
            CurrentVersion = VersionTracking.CurrentBuild;

            var settings = SessionServices.GlobalSettings;
            DisplayDelivery = settings.DisplayDelivery;
            DisplayPickup = settings.DisplayPickup;
            DisplayDineIn = settings.DisplayDineIn;
            // Read before the first Refresh, because _canRate uses both.
            _showRating = settings.SatisfactionRating;
            _ratingMode = settings.SatisfactionRatingMode;
        }

        protected override Task OnInitializeAsync(INavigationParameters parameters)
        {
            return Refresh();
        }

        /// <summary>
        /// Coming back from any page reloads in the background, so a rated order, a removed card or
        /// a saved profile ("Refresh" from ProfileViewModel) shows here.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                ExecuteBackground(Refresh).Forget();
            }
        }

        private async Task Refresh()
        {
            var userGuid = StorageServices.UserGuid;
            var history = await AccountServices.GetOrderHistory(userGuid);
            var credit = await AccountServices.GetPayments(userGuid);
            var rewards = await AccountServices.GetRewards(userGuid);

            var completedOrders = history.CompletedOrders ?? new List<OrderTemplate>();
            var pendingOrders = history.PendingOrders ?? new List<OrderTemplate>();

            var orders = new List<Order>();

            // A cart with items and its store is an order the user can go back to.
            var store = StorageServices.LatestStore;
            var cart = StorageServices.Cart;
            if (store != null && cart.Items != null && cart.Items.Any())
            {
                var orderType = StorageServices.OrderType;
                var deliveryAddress = StorageServices.DeliveryAddress;
                orders.Add(new CurrentOrder
                {
                    OrderType = orderType,
                    Location = orderType == OrderType.Delivery && deliveryAddress != null
                        ? deliveryAddress.StreetAddress
                        : store.DivisionName
                });
            }

            orders.AddRange(pendingOrders
                .OrderByDescending(x => x.PlacedDate)
                .Select(x => new PendingOrder(x)));

            orders.AddRange(completedOrders
                .Where(x => !x.Rated && _canRate.Invoke(x))
                .OrderByDescending(x => x.PlacedDate)
                .Select(x => new CompletedOrder(x, true)));

            Orders = orders;

            HasOrderHistory = completedOrders.Count + pendingOrders.Count > 0;
            OrderHistoryCount = pendingOrders.Count;
            HasPayments = credit?.Payments != null && credit.Payments.Count > 0;
            HasRewards = rewards != null && rewards.Count > 0;

            // The flyout's order history badge starts from the session count and follows the
            // event.
            SessionServices.OrderHistoryCount = pendingOrders.Count;
            EventAggregator.GetEvent<PendingOrderCountEvent>().Publish(pendingOrders.Count);
        }

        private async Task OnRefresh()
        {
            await ExecuteBackground(Refresh);
            IsRefreshing = false;
        }

        /// <summary>
        /// Opens the store map for the chosen type, as the guest home does.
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
        /// The cart and store are still stored, so the menu picks them up.
        /// </summary>
        private async Task OnContinueOrdering()
        {
            await NavigationService.NavigateAsync("/RootMasterDetailViewModel/NavigationPage/NewStoreMenuViewModel");
        }

        private async Task OnCheckOrderStatus(object param)
        {
            if (param is PendingOrder pendingOrder)
            {
                var parameters = new NavigationParameters
                {
                    { "OrderGuid", pendingOrder.OrderGuid },
                };

                await NavigationService.NavigateAsync(nameof(OrderPendingViewModel), parameters);
            }
        }

        private async Task OnRateOrder(object param)
        {
            if (param is CompletedOrder completedOrder)
            {
                var orderRated = await new RateAppDialog().RateOrder(completedOrder.OrderGuid);

                // A saved rating takes the order off the unrated cards.
                if (orderRated)
                {
                    await ExecuteBlocking(Refresh);
                }
            }
        }

        /// <summary>
        /// Opens the page modally in its own navigation page, as the flyout menu opens it.
        /// </summary>
        private async Task NavigateModal(string navigationKey)
        {
            await NavigationService.NavigateAsync("NavigationPage/" + navigationKey, null, true, true);
        }

        private async Task Navigate(string navigationKey)
        {
            await NavigationService.NavigateAsync(navigationKey);
        }

        private async Task OnLogout()
        {
            await LogoutHelper.Logout(SessionServices, NavigationService, StorageServices, EventAggregator);
        }

        #endregion
    }
}
