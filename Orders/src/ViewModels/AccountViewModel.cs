/*
 * Builds the tablet account page's menu and turns its three commands into actions: opening the
 * change-password popup, navigating to an account page, and logging out. The options list is
 * filled once in the constructor. Each row carries its navigation key and whether it opens
 * modally. NavigateCommand receives the tapped row as its parameter and picks the navigation style
 * from it. Logout hands the shared session, storage, navigation and event services to
 * LogoutHelper.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Orders.Views;
using Prism.Events;
using Prism.Navigation;
using Shared;

namespace Orders.ViewModels
{
    /// <summary>
    /// Tablet account page (AccountPageTablet): change password, the account pages and logout.
    /// </summary>
    public class AccountViewModel : ViewModelBase
    {
        #region Fields

        private List<AccountOption> _accountOptions;

        #endregion

        #region Constructors

        /// <summary>
        /// Each navigation key is the view model's type name, so renaming one of these classes
        /// changes the key it is navigated by. Only Order History and Contact Us are marked modal.
        /// </summary>
        public AccountViewModel(INavigationService navigationService, IEventAggregator eventAggregator)
            : base(navigationService, eventAggregator)
        {
            // The same account pages the logged-in home offers, opened the same way.
            AccountOptions = new List<AccountOption>
            {
                new AccountOption("Order History", "View, rate and repeat past orders", "\ue93f", nameof(OrderHistoryViewModel), true),
                new AccountOption("Payment Methods", "View or delete saved credit cards", "\ue934", nameof(PaymentMethodViewModel), false),
                new AccountOption("Buddy Card", "Add or view your Buddy Card(s)", "\ue930", nameof(BuddyCardViewModel), false),
                new AccountOption("Rewards", "Redeem your rewards", "\ue97f", nameof(RewardsViewModel), false),
                new AccountOption("Addresses", "Save a delivery address", "\ue949", nameof(AddressEditViewModel), false),
                new AccountOption("Contact Us", "Tell us about our service", "\ue91e", nameof(ContactViewModel), true),
            };

            ChangePasswordCommand = new XCommand(OnChangePassword);
            NavigateCommand = new XCommand(OnNavigate);
            LogoutCommand = new XCommand(OnLogout);
        }

        #endregion

        #region Commands

        public ICommand ChangePasswordCommand { get; }
        public ICommand NavigateCommand { get; }
        public ICommand LogoutCommand { get; }

        #endregion

        #region Properties

        public List<AccountOption> AccountOptions
        {
            get => _accountOptions;
            set => SetProperty(ref _accountOptions, value);
        }

        #endregion

        #region Methods

        private async Task OnChangePassword()
        {
            // Awaits the popup until it finishes. ChangePasswordViewModel sets a true result only
            // after the server accepts the change, and only a true result brings up the
            // confirmation.
            var changed = await new ChangePasswordDialog().ChangePassword();
            if (changed)
            {
                await DialogServices.DisplayAlertAsync(string.Empty, "Your password has been changed", DefaultErrorOkButton);
            }
        }

        /// <summary>
        /// Modal options open in their own navigation page, as the flyout menu opens them; the
        /// others are pushed.
        /// </summary>
        private async Task OnNavigate(object param)
        {
            // A parameter that is not an AccountOption is ignored. For Order History the modal
            // branch navigates to "NavigationPage/OrderHistoryViewModel" with modal navigation and
            // animation on. Payment Methods is pushed by its bare key onto the current stack.
            if (param is AccountOption option)
            {
                if (option.IsModal)
                {
                    await NavigationService.NavigateAsync("NavigationPage/" + option.NavigationKey, null, true, true);
                }
                else
                {
                    await NavigationService.NavigateAsync(option.NavigationKey);
                }
            }
        }

        private async Task OnLogout()
        {
            // The whole logout is delegated to LogoutHelper, given the session, navigation,
            // storage and event services this view model holds.
            await LogoutHelper.Logout(SessionServices, NavigationService, StorageServices, EventAggregator);
        }

        #endregion

        /// <summary>
        /// One row of the account options (AccountOptionTemplate binds Icon, Title, Description).
        /// </summary>
        public class AccountOption
        {
            /// <summary>
            /// Get-only properties fix each row once it is built, so changing a row means building
            /// a new AccountOption.
            /// </summary>
            public AccountOption(string title, string description, string icon, string navigationKey, bool isModal)
            {
                Title = title;
                Description = description;
                Icon = icon;
                NavigationKey = navigationKey;
                IsModal = isModal;
            }

            public string Title { get; }
            public string Description { get; }
            public string Icon { get; }
            public string NavigationKey { get; }
            public bool IsModal { get; }
        }
    }
}
