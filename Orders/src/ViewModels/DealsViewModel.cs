/*
 * Lists the deals the user can apply: store discounts with a positive DisplayOrder, with the
 * signed-in user's rewards placed ahead of them, filtered by an optional name search.
 * DiscountWrapper lets one list hold either kind. Applying a discount goes through the base class
 * ApplyDeal and then opens the deal wizard, returns to the cart, opens order details or shows a
 * message. Applying a reward first looks up its deal by code for the current store and order type,
 * then takes the discount path. The loyalty-program banner state loads at start and reloads when
 * returning from the sign-up page with an update flag.
 */
using Orders.Api.Data;
using Orders.Services;
using Orders.Views;
using Prism.Events;
using Prism.Navigation;
using Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using UXDivers.Grial;

namespace Orders.ViewModels
{
    /// <summary>
    /// Each constructor sets one of Discount and Reward and leaves the other null; IsReward tells
    /// the search filter and OnApplyDeal which one to read.
    /// </summary>
    public class DiscountWrapper
    {
        public DiscountWrapper(DiscountData discount)
        {
            Discount = discount;
        }

        public DiscountWrapper(RewardData reward)
        {
            Reward = reward;
        }

        public DiscountData Discount { get; }

        public RewardData Reward { get; }

        public bool IsReward => Reward != null;
    }

    public class DealsViewModel : DealViewModelBase
    {
        #region Fields

        private string _searchString;
        /// <summary>
        /// Built in OnInitializeAsync; rewards are inserted at its front.
        /// </summary>
        private List<DiscountWrapper> _deals;
        private bool _navigatedFromCart;
        private bool _isMyLaRosasSubscriber;
        private bool _useRewardProgram;

        #endregion

        #region Constructors

        public DealsViewModel(INavigationService navigationService, IEventAggregator eventAggregator)
        : base(navigationService, eventAggregator, PageMessage.Discounts)
        {
            ApplyDealCommand = new XCommand(OnApplyDeal);
            MyLaRosasProgramCommand = new XCommand(OnMyLaRosasProgram);
            CloseRewardProgramCommand = new XCommand(OnCloseRewardProgramCommand);
        }

        #endregion

        #region Commands

        public ICommand ApplyDealCommand { get; }
        public ICommand MyLaRosasProgramCommand { get; }
        public ICommand CloseRewardProgramCommand { get; }

        #endregion

        #region Binding Properties

        public string SearchString
        {
            get { return _searchString; }
            set
            {
                SetProperty(ref _searchString, value);
                // Deals is computed from SearchString, so it must be raised as well for the bound
                // list to re-filter.
                RaisePropertyChanged(nameof(Deals));
            }
        }

        public IEnumerable<DiscountWrapper> Deals
        {
            get
            {
                var result = _deals;
                // The search is trimmed and matched as a case-insensitive substring of the reward
                // or discount name, and a null name never matches. For example, "  pizza " matches
                // "Large Pizza Deal".
                if (!string.IsNullOrEmpty(SearchString))
                {
                    var trimmed = SearchString.Trim();
                    return result.Where(s => s.IsReward
                    ? s.Reward.Name != null && s.Reward.Name.IndexOf(trimmed, StringComparison.InvariantCultureIgnoreCase) != -1
                    : s.Discount.Name != null && s.Discount.Name.IndexOf(trimmed, StringComparison.InvariantCultureIgnoreCase) != -1);
                }
                return result;
            }
        }

        public bool IsMyLaRosasSubscriber
        {
            get { return _isMyLaRosasSubscriber; }
            set { SetProperty(ref _isMyLaRosasSubscriber, value); }
        }

        public bool UseRewardProgram
        {
            get { return _useRewardProgram; }
            set { SetProperty(ref _useRewardProgram, value); }
        }

        #endregion

        #region Methods

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Only back navigation is handled here: when the returning page passes an
            // UpdateMyLaRosasProgram key and the user is signed in, the banner state is reloaded.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                if (parameters.ContainsKey("UpdateMyLaRosasProgram") && IsUserSigned())
                {
                    LoadMyLaRosasProgram();
                }
            }
        }

        protected override async Task OnInitializeAsync(INavigationParameters parameters)
        {
            // _navigatedFromCart defaults to false when the key is absent, and it later decides
            // between going back and opening order details.
            parameters.TryGetValue<bool>("FromCart", out _navigatedFromCart);

            // Discounts with a DisplayOrder of zero or less are hidden from the list.
            _deals = SessionServices.Discounts.Where(x => x.DisplayOrder > 0).Select(x => new DiscountWrapper(x)).ToList();

            // Banner state and rewards are loaded only for signed-in users; others see store
            // discounts only.
            if (IsUserSigned())
            {
                LoadMyLaRosasProgram();

                await AddRewards();
            }

            // _deals was replaced and then changed in place without notification, so Deals is
            // raised once here after both steps.
            RaisePropertyChanged(nameof(Deals));
        }

        private void LoadMyLaRosasProgram()
        {
            UseRewardProgram = Configuration.UseRewardProgram;
            var user = StorageServices.UserData;
            // The user counts as a subscriber if opted into either email or SMS news.
            IsMyLaRosasSubscriber = user.SendEmailNews || user.SendSmsNews;
        }

        void OnCloseRewardProgramCommand()
        {
            // Only the local flag is cleared and Configuration is untouched, so the next
            // LoadMyLaRosasProgram shows the banner again.
            UseRewardProgram = false;
        }

        async Task OnMyLaRosasProgram()
        {
            await NavigationService.NavigateAsync("SignupRewardProgramViewModel", null, useModalNavigation: true);
        }

        async Task AddRewards()
        {
            // If this background call fails, the list keeps the discounts only and no message is
            // shown.
            AsyncResult<List<RewardData>> result = await ExecuteBackground(AccountServices.GetRewards, StorageServices.UserGuid);
            if (result.Succeeded)
            {
                var rewards = result.Result;
                if (rewards != null && rewards.Count > 0)
                {
                    // Rewards go ahead of all discounts and keep the order the service returned.
                    _deals.InsertRange(0, rewards.Select(x => new DiscountWrapper(x)));
                }
            }
        }

        async Task OnApplyDeal(object param)
        {
            var data = param as DiscountWrapper;
            if (data != null)
            {
                if (data.IsReward)
                {
                    await ApplyReward(data.Reward);
                }
                else
                {
                    await ApplyDiscount(data.Discount);
                }
            }
        }

        async Task ApplyDiscount(DiscountData discount)
        {
            var result = await ApplyDeal(discount, "");
            // Wizard opens the wizard only for packages. For any other deal, Wizard falls
            // through to the alert.
            if (result.Result == DiscountResultType.Wizard && discount.IsPackage)
            {
                NavigationParameters p = new NavigationParameters { { "Deal", discount }, { "FromCart", _navigatedFromCart }, { "FromDeals", true } };
                await NavigationService.NavigateAsync("DealWizardViewModel", p, useModalNavigation: false);
            }
            else if (result.Result == DiscountResultType.Apply)
            {
                NavigationParameters p = new NavigationParameters { { "RefreshCart", true } };
                // When opened from the cart, the page goes back to it with RefreshCart; otherwise
                // the "../" path replaces this page with order details and passes the same flag.
                if (_navigatedFromCart)
                {
                    await NavigationService.GoBackAsync(p);
                }
                else
                {
                    await NavigationService.NavigateAsync("../OrderDetailViewModel", p);
                }

            }
            else
            {
                // Every remaining outcome shows the message that ApplyDeal returned.
                await DialogServices.DisplayAlertAsync(String.Empty, result.Message, DefaultErrorOkButton);
            }
        }

        async Task ApplyReward(RewardData reward)
        {
            // Looks up the deal behind the reward code for the latest store, with a null location
            // if there is none, and the current order type passed as an int.
            var result = await ExecuteBlocking(DiscountServices.GetDeal, StorageServices.LatestStore?.LocationGuid, (int)StorageServices.OrderType, reward.Code);
            // A successful response carrying a Message is a rejection of the code, and that
            // message is shown.
            if (result != null && result.Succeeded && !string.IsNullOrEmpty(result.Result.Message))
            {
                await DialogServices.DisplayAlertAsync(String.Empty, result.Result.Message, DefaultErrorOkButton);
            }
            else if (result.Succeeded)
            {
                var discount = result.Result.Data;
                // A returned deal with an Id of 0 is treated as no match for the code.
                if (discount.Id != 0)
                {
                    await ApplyDiscount(discount);
                }
                else
                {
                    await DialogServices.DisplayAlertAsync(String.Empty, "The reward code supplied is not applicable or incorrect", DefaultErrorOkButton);
                }
            }
        }

        #endregion
    }
}
