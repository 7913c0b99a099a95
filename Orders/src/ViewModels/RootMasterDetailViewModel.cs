/*
 * Builds the side menu for a master-detail root page: a list of navigable menu entries plus a
 * separate logout option, both chosen by whether a user is signed in. LoadData rebuilds both from
 * scratch and runs on construction, on culture change, and on each UpdateUserConfigurationEvent.
 * Each nested entry type sets its own MenuCommand in its constructor and gets from it either a
 * navigation call or a logout. The base MenuEntry can subscribe to a count event so that a badge
 * string updates while the menu is shown.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Input;
using Orders.Services;
using Orders.Services.Events;
using Prism.Events;
using Prism.Navigation;
using Shared;
using Xamarin.Essentials;

namespace Orders.ViewModels
{
    public class RootMasterDetailViewModel : ViewModelBase
    {
        private List<MenuEntry> _mainMenuEntries;
        private string _currentVersion;
        private MenuEntry _logoutOption;

        /// <summary>
        /// LoadData runs before CurrentVersion is set and before the subscription, so the menu is
        /// filled as soon as the object exists.
        /// </summary>
        public RootMasterDetailViewModel(INavigationService navigation, IEventAggregator eventAggregator) : base(navigation, eventAggregator)
        {
            LoadData();

            CurrentVersion = VersionTracking.CurrentBuild;

            // After this, a change to the user configuration rebuilds the menu, for example after
            // sign-in or sign-out.
            EventAggregator.GetEvent<UpdateUserConfigurationEvent>().Subscribe(LoadData);
        }

        public List<MenuEntry> MainMenuEntries
        {
            get => _mainMenuEntries;
            set => SetProperty(ref _mainMenuEntries, value);
        }

        public string CurrentVersion
        {
            get => _currentVersion;
            set => SetProperty(ref _currentVersion, value);
        }

        public MenuEntry LogoutOption
        {
            get => _logoutOption;
            set => SetProperty(ref _logoutOption, value);
        }

        protected override void OnCultureChanged(CultureInfo culture)
        {
            LoadData();
        }

        /// <summary>
        /// Assigns a new list each time instead of changing the old one, so a bound view gets one
        /// change notification for the whole menu. Signed in, the list is HOME, ORDER HISTORY,
        /// NOTIFICATIONS, NEW ADDRESS, LOYALTY, CONTACT US (six entries); signed out, it is LOGIN,
        /// CONTACT US (two).
        /// </summary>
        private void LoadData()
        {
            var isLogged = IsUserSigned();
            var mainMenuEntries = new List<MenuEntry>();

            if (isLogged)
            {
                mainMenuEntries.Add(CreateNavigationMenuEntry<WelcomeLoggedViewModel>("HOME", "Account and Order Options", "\ue940"));
                // Only this entry and NOTIFICATIONS pass the event aggregator and a badge type, so
                // only they get a live count badge.
                mainMenuEntries.Add(CreateNavigationMenuEntry<OrderHistoryViewModel>("ORDER HISTORY", "Recall a prior order", "\ue93f", true, true, EventAggregator, MenuBadgeType.PendingOrders));
                mainMenuEntries.Add(CreateNavigationMenuEntry<NotificationsViewModel>("NOTIFICATIONS", "News about your orders", MobileOrderIconFont.Bell, true, true, EventAggregator, MenuBadgeType.Notifications));
                mainMenuEntries.Add(CreateNavigationMenuEntry<NewAddressViewModel>("NEW ADDRESS", "Save a delivery address", MobileOrderIconFont.Location, true));
                mainMenuEntries.Add(CreateNavigationMenuEntry<LoyaltyViewModel>("LOYALTY", "Your points and code", MobileOrderIconFont.Qr, true));
            }
            else
            {
                mainMenuEntries.Add(new LoginEntry("LOGIN", "Login or Register", "\ue937", NavigationService));
                // Signed out, LogoutOption is still set, to a hidden entry, so it is not left
                // holding a stale visible logout from an earlier signed-in build.
                LogoutOption = new LogoutEntry();
            }

            // Added in both states and always placed last.
            mainMenuEntries.Add(CreateNavigationMenuEntry<ContactViewModel>("CONTACT US", "Tell us about our service", "\ue91e", true));

            if (isLogged)
            {
                // Set after the list is built, and only in the signed-in branch; the signed-out
                // branch set its hidden entry above.
                LogoutOption = new LogoutEntry("LOGOUT", null, "\ue938", NavigationService, SessionServices, StorageServices, EventAggregator);
            }

            MainMenuEntries = mainMenuEntries;
        }

        /// <summary>
        /// The page name used for navigation is the view model's type name, for example
        /// OrderHistoryViewModel, which PageEntry later prefixes with NavigationPage/.
        /// </summary>
        private MenuEntry CreateNavigationMenuEntry<TViewModel>(string title, string description, string icon, bool? modal = null, bool hasCountBadge = false, IEventAggregator eventAggregator = null, MenuBadgeType menuBadgeType = MenuBadgeType.None)
            where TViewModel : ViewModelBase
        {
            return new PageEntry(title, description, icon, typeof(TViewModel).Name, NavigationService, modal, hasCountBadge, eventAggregator, menuBadgeType);
        }

        /// <summary>
        /// Shared shape of every menu row: fixed title, description and icon, a command each
        /// subclass supplies, and an optional count badge.
        /// </summary>
        public abstract class MenuEntry : ViewModelBase
        {
            private string _count;

            protected MenuEntry(string title, string description, string icon, INavigationService navigationService, bool hasCountBadge = false, IEventAggregator eventAggregator = null, MenuBadgeType menuBadgeType = MenuBadgeType.None)
            {
                Title = title;
                Description = description;
                Icon = icon;
                NavigationService = navigationService;
                HasCountBadge = hasCountBadge;

                // A badge type of None, the default, subscribes nothing and leaves Count null.
                switch (menuBadgeType)
                {
                    case MenuBadgeType.PendingOrders:
                        // Pending orders start from the session's current order-history count;
                        // notifications have no starting value, so their Count stays null until
                        // the first NotificationCountEvent.
                        Count = SessionServices.OrderHistoryCount.ToString();

                        // With a null aggregator, the null-conditional skips the subscription, and
                        // the badge keeps its starting value.
                        eventAggregator?.GetEvent<PendingOrderCountEvent>().Subscribe(SetCount);
                        break;
                    case MenuBadgeType.Notifications:
                        eventAggregator?.GetEvent<NotificationCountEvent>().Subscribe(SetCount);
                        break;
                }
            }

            public string Title { get; }

            public string Description { get; }

            public string Icon { get; }

            public ICommand MenuCommand { get; protected set; }

            public bool HasCountBadge { get; set; }

            protected INavigationService NavigationService { get; }

            public string Count
            {
                get => _count;
                set => SetProperty(ref _count, value);
            }

            /// <summary>
            /// Receives the published integer and stores it as a string, for example 3 becomes "3".
            /// </summary>
            private void SetCount(int count)
            {
                Count = count.ToString();
            }
        }

        private class StoreMenuEntry : MenuEntry
        {
            private readonly bool? _modal;
            private readonly string _navigationKey;

            private readonly IStorageServices _storageServices;

            public StoreMenuEntry(string title, string description, string icon, INavigationService navigationService, IStorageServices storageServices)
                : base(title, description, icon, navigationService)
            {
                _storageServices = storageServices;

                MenuCommand = new XCommand(MenuCommandHandler);
            }

            /// <summary>
            /// Picks the destination by whether a latest store is stored: the store menu if one
            /// exists, the store-selection map if not.
            /// </summary>
            protected async System.Threading.Tasks.Task MenuCommandHandler()
            {
                if (_storageServices.LatestStore != null)
                {
                    await NavigationService.NavigateAsync("NavigationPage/NewStoreMenuViewModel", null, _modal, true);
                }
                else
                {
                    await NavigationService.NavigateAsync("NavigationPage/SelectStoreMapViewModel", null, _modal, true);
                }
            }
        }

        private class PageEntry : MenuEntry
        {
            private readonly bool? _modal;
            private readonly string _navigationKey;

            public PageEntry(string title, string description, string icon, string navigationKey, INavigationService navigationService, bool? modal = null, bool hasCountBadge = false, IEventAggregator eventAggregator = null, MenuBadgeType menuBadgeType = MenuBadgeType.None)
                : base(title, description, icon, navigationService, hasCountBadge, eventAggregator, menuBadgeType)
            {
                _navigationKey = navigationKey;
                _modal = modal;
                
                MenuCommand = new XCommand(MenuCommandHandler);
            }

            /// <summary>
            /// Navigates inside a NavigationPage; _modal comes from the caller, so HOME passes null
            /// and the other page entries pass true.
            /// </summary>
            protected async System.Threading.Tasks.Task MenuCommandHandler()
            {
                // An empty or null key makes the command do nothing.
                if (!string.IsNullOrEmpty(_navigationKey))
                {
                    await NavigationService.NavigateAsync("NavigationPage/" + _navigationKey, null, _modal, true);
                }
            }
        }

        private class LogoutEntry : MenuEntry
        {
            private readonly ISessionServices _sessionServices;
            private readonly IStorageServices _storageServices;
            private readonly IEventAggregator _eventAggregator;

            /// <summary>
            /// Placeholder used while signed out: blank texts, no navigation service and no
            /// MenuCommand, marked not visible.
            /// </summary>
            public LogoutEntry() : base(string.Empty, string.Empty, string.Empty, null)
            {
                IsVisible = false;
            }

            /// <summary>
            /// The signed-in form keeps the services that LogoutHelper.Logout needs when the
            /// command runs.
            /// </summary>
            public LogoutEntry(string title, string description, string icon, INavigationService navigationService, ISessionServices sessionServices, IStorageServices storageServices, IEventAggregator eventAggregator)
                : base(title, description, icon, navigationService)
            {
                _sessionServices = sessionServices;
                _storageServices = storageServices;
                _eventAggregator = eventAggregator;

                IsVisible = true;

                MenuCommand = new XCommand(MenuCommandHandler);
            }

            public bool IsVisible { get; set; }

            protected async System.Threading.Tasks.Task MenuCommandHandler()
            {
                await LogoutHelper.Logout(_sessionServices, NavigationService, _storageServices, _eventAggregator);
            }
        }

        private class LoginEntry : MenuEntry
        {
            private readonly NavigationParameters _parameters;

            public LoginEntry(string title, string description, string icon, INavigationService navigationService)
                : base(title, description, icon, navigationService)
            {
                // The LoginFromMenu flag is passed to the login page so it can tell this entry
                // point apart from others.
                _parameters = new NavigationParameters
                {
                    { "LoginFromMenu", true },
                };

                MenuCommand = new XCommand(MenuCommandHandler);
            }

            protected async System.Threading.Tasks.Task MenuCommandHandler()
            {
                // Opens the login page by name, modally and animated, without the NavigationPage
                // prefix used by page entries.
                await NavigationService.NavigateAsync("LoginViewModel", _parameters, true, true);
            }
        }
    }
}
