using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Orders.Api.Data;
using Orders.Services;
using Orders.Views;
using Prism.Events;
using Prism.Navigation;
using Shared;
using Xamarin.Forms;

namespace Orders.ViewModels
{
    /// <summary>
    /// Checkout (PaymentDetailPage): the guest's details, the additional delivery or pickup
    /// details, the totals with the tip, the payments that cover the total, and placing the order.
    /// Payments live in SessionServices.PaymentsUsed, so they survive a trip back to the cart.
    /// </summary>
    public class PaymentDetailViewModel : OrdersViewModelBase
    {
        #region Fields

        /// <summary>
        /// Where the hosted card page sends the browser when it is done; the page's web view stops
        /// there and hands the query values to HostedPaymentViewModel.
        /// </summary>
        private const string HostedPaymentReturnPath = "/transactions/return";

        private PersonalInformation _personalInformation;
        private AdditionalInformation _additionalInformation;
        private List<Tip> _tips;
        private List<ActivePaymentMethod> _paymentMethods;
        private List<PaymentOption> _availablePaymentMethods;
        private decimal _subtotalNoCharges;
        private decimal _salesTax;
        private decimal _deliveryFee;
        private decimal _tipAmount;
        private decimal _totalPrice;
        private decimal _balanceDue;
        private bool _allowMobilePayment;
        private bool _canContinue;
        private string _errorText;

        #endregion

        #region Constructors

        public PaymentDetailViewModel(INavigationService navigationService, IEventAggregator eventAggregator)
            : base(navigationService, eventAggregator, PageMessage.Checkout)
        {
            SelectTipCommand = new XCommand(OnSelectTip);
            AddPaymentMethodCommand = new XCommand(OnAddPaymentMethod);
            SelectPaymentMethodCommand = new XCommand(OnSelectPaymentMethod);
            RemovePaymentCommand = new XCommand(OnRemovePayment);
        }

        #endregion

        #region Commands

        public ICommand SelectTipCommand { get; }
        public ICommand AddPaymentMethodCommand { get; }
        public ICommand SelectPaymentMethodCommand { get; }
        public ICommand RemovePaymentCommand { get; }

        #endregion

        #region Properties

        /// <summary>
        /// Guests type their details; a signed-in user's come from the account.
        /// </summary>
        public bool AskPersonalInformation => !IsUserSigned;

        public PersonalInformation PersonalInformation
        {
            get => _personalInformation;
            set => SetProperty(ref _personalInformation, value);
        }

        public AdditionalInformation AdditionalInformation
        {
            get => _additionalInformation;
            set => SetProperty(ref _additionalInformation, value);
        }

        public List<Tip> Tips
        {
            get => _tips;
            set => SetProperty(ref _tips, value);
        }

        /// <summary>
        /// The payments added so far.
        /// </summary>
        public List<ActivePaymentMethod> PaymentMethods
        {
            get => _paymentMethods;
            set => SetProperty(ref _paymentMethods, value);
        }

        /// <summary>
        /// The payment types the store takes for this order, two to a row.
        /// </summary>
        public List<PaymentOption> AvailablePaymentMethods
        {
            get => _availablePaymentMethods;
            set => SetProperty(ref _availablePaymentMethods, value);
        }

        /// <summary>
        /// The cart after discounts, before sales tax, delivery fee and tip.
        /// </summary>
        public decimal SubtotalNoCharges
        {
            get => _subtotalNoCharges;
            set => SetProperty(ref _subtotalNoCharges, value);
        }

        public decimal SalesTax
        {
            get => _salesTax;
            set => SetProperty(ref _salesTax, value);
        }

        public decimal DeliveryFee
        {
            get => _deliveryFee;
            set => SetProperty(ref _deliveryFee, value);
        }

        public decimal TipAmount
        {
            get => _tipAmount;
            set => SetProperty(ref _tipAmount, value);
        }

        public decimal TotalPrice
        {
            get => _totalPrice;
            set => SetProperty(ref _totalPrice, value);
        }

        /// <summary>
        /// The total less the payments added; below zero when payments exceed the total.
        /// </summary>
        public decimal BalanceDue
        {
            get => _balanceDue;
            set
            {
                SetProperty(ref _balanceDue, value);
                RaisePropertyChanged(nameof(ThereIsBalance));
            }
        }

        public bool ThereIsBalance => BalanceDue > 0;

        /// <summary>
        /// Apple Pay on iOS, Google Pay on Android, when the store's menu allows it and the device
        /// has the payment service.
        /// </summary>
        public bool AllowMobilePayment
        {
            get => _allowMobilePayment;
            set => SetProperty(ref _allowMobilePayment, value);
        }

        public bool CanContinue
        {
            get => _canContinue;
            set => SetProperty(ref _canContinue, value);
        }

        /// <summary>
        /// Why the order cannot be placed yet, shown in place of the place-order button.
        /// </summary>
        public string ErrorText
        {
            get => _errorText;
            set => SetProperty(ref _errorText, value);
        }

        private List<ActivePaymentMethod> PaymentsUsed
        {
            get
            {
                if (SessionServices.PaymentsUsed == null)
                {
                    SessionServices.PaymentsUsed = new List<ActivePaymentMethod>();
                }

                return SessionServices.PaymentsUsed;
            }
        }

        #endregion

        #region Navigation

        protected override void OnInitialize(INavigationParameters parameters)
        {
            base.OnInitialize(parameters);

            PersonalInformation = PersonalInformation.Create(UpdateCanContinue);
            // Contactless changes can change the charges, so the totals follow it.
            AdditionalInformation = AdditionalInformation.Create(UpdateTotals);

            BuildTips();
            BuildPaymentMethods();
            UpdateTotals();
        }

        /// <summary>
        /// Back from the hosted or typed card page with "PaymentAdded" and "Payment", or from login
        /// with "Logged" (the user's details and the guest-only payment rules change).
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.GetNavigationMode() != NavigationMode.Back)
            {
                return;
            }

            if (parameters.TryGetValue("PaymentAdded", out bool paymentAdded) && paymentAdded
                && parameters.TryGetValue("Payment", out ActivePaymentMethod payment) && payment != null)
            {
                PaymentsUsed.Add(payment);
            }

            if (parameters.TryGetValue("Logged", out bool logged) && logged)
            {
                RaisePropertyChanged(nameof(AskPersonalInformation));
                BuildPaymentMethods();
            }

            UpdateTotals();
        }

        /// <summary>
        /// The typed details are kept while the user visits other pages.
        /// </summary>
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

            PersonalInformation?.SaveData();
            AdditionalInformation?.SaveData();
        }

        #endregion

        #region Totals

        /// <summary>
        /// Same figures as the cart: tax on the items plus the delivery tax, rounded once; the
        /// delivery fee with the street fees and any top-up to the delivery minimum. The tip comes
        /// on top, a percentage of the subtotal or a fixed amount.
        /// </summary>
        private void UpdateTotals()
        {
            UpdateCartStatus();

            var cart = StorageServices.Cart;
            var salesTax = cart.GetRoundedTaxesOutPrice();
            decimal deliveryFee = 0;

            if (StorageServices.OrderType == OrderType.Delivery)
            {
                salesTax += DeliveryTaxes();
                deliveryFee = DeliveryCharges();

                if (SessionServices.AdjustDeliveryFeeToReachMinimumDelivery)
                {
                    deliveryFee += DeliveryFeeIncrement;
                }
            }

            SubtotalNoCharges = cart.Total;
            SalesTax = Math.Round(salesTax, 2);
            DeliveryFee = deliveryFee;
            TipAmount = GetTipAmount(SessionServices.SelectedTip);
            TotalPrice = SubtotalNoCharges + SalesTax + DeliveryFee + TipAmount;

            PaymentMethods = PaymentsUsed.ToList();
            BalanceDue = TotalPrice - PaymentsUsed.Sum(x => x.Amount);

            UpdateCanContinue();
        }

        private void UpdateCanContinue()
        {
            // PersonalInformation.Create calls back while it loads, before the property is set.
            if (PersonalInformation == null)
            {
                return;
            }

            string error = null;
            if (AskPersonalInformation && !PersonalInformation.IsValid)
            {
                error = "Complete your information";
            }
            else if (BalanceDue > 0)
            {
                error = "Add a payment method";
            }
            else if (BalanceDue < 0)
            {
                error = "Payments exceed the total";
            }

            ErrorText = error;
            CanContinue = error == null;
        }

        #endregion

        #region Tips

        /// <summary>
        /// No tip, three percentages and a custom amount. The choice is kept in the session, so it
        /// is still selected on the next visit.
        /// </summary>
        private void BuildTips()
        {
            var custom = new Tip { Name = "Custom", Type = TipType.Dollar, IsCustom = true };
            var tips = new List<Tip>
            {
                new Tip { Name = "No Tip", Type = TipType.None },
                new Tip { Name = "10%", Type = TipType.Percentage, Value = 10 },
                new Tip { Name = "15%", Type = TipType.Percentage, Value = 15 },
                new Tip { Name = "20%", Type = TipType.Percentage, Value = 20 },
                custom
            };

            var selectedTip = SessionServices.SelectedTip;
            Tip current = null;
            if (selectedTip != null && selectedTip.IsCustom)
            {
                SetCustomTip(custom, selectedTip.Type, selectedTip.Value);
                current = custom;
            }
            else if (selectedTip != null)
            {
                current = tips.FirstOrDefault(x => !x.IsCustom && x.Type == selectedTip.Type && x.Value == selectedTip.Value);
            }

            current = current ?? tips[0];
            current.IsSelected = true;
            SessionServices.SelectedTip = current;

            Tips = tips;
        }

        private async Task OnSelectTip(object param)
        {
            if (param is Tip tip && !tip.IsDisabled)
            {
                if (tip.IsCustom)
                {
                    var result = await new CustomTipDialog().SetCustomTip(tip.Value, tip.Type);
                    if (!result.Successed)
                    {
                        return;
                    }

                    SetCustomTip(tip, result.Type, result.Value);
                }

                foreach (var item in Tips)
                {
                    item.IsSelected = item == tip;
                }

                SessionServices.SelectedTip = tip;
                UpdateTotals();
            }
        }

        private static void SetCustomTip(Tip tip, TipType type, decimal value)
        {
            tip.Type = type;
            tip.Value = value;
            tip.Name = type == TipType.Percentage ? $"{value}%" : $"${value:F2}";
        }

        private decimal GetTipAmount(Tip tip)
        {
            if (tip == null)
            {
                return 0;
            }

            switch (tip.Type)
            {
                case TipType.Dollar:
                    return tip.Value;
                case TipType.Percentage:
                    return Math.Round(SubtotalNoCharges * tip.Value / 100, 2);
                default:
                    return 0;
            }
        }

        #endregion

        #region Payments

        /// <summary>
        /// Cash when the order type allows it (and, for a guest, when the store takes cash from
        /// guests); a card when the order type allows cards, paid the way the store's payments
        /// kept with the menu say (hosted page or typed card, and its processor); gift cards and,
        /// for a signed-in user, store credit when the store lists them.
        /// </summary>
        private void BuildPaymentMethods()
        {
            var isDelivery = StorageServices.OrderType == OrderType.Delivery;
            var allowCash = (isDelivery ? SessionServices.AllowCashForDelivery : SessionServices.AllowCashForPickup)
                            && (IsUserSigned || SessionServices.GuestAllowCashPayment);
            var allowCard = isDelivery ? SessionServices.AllowCreditCardForDelivery : SessionServices.AllowCreditCardForPickup;
            var payments = SessionServices.StoreAvailablePayments ?? new List<PaymentData>();

            var options = new List<PaymentOption>();
            if (allowCash)
            {
                options.Add(new PaymentOption("Cash", MobileOrderIconFont.Dolar, PaymentMethodType.CashMethod, 0, (int)PaymentMethodType.CashMethod));
            }

            if (allowCard)
            {
                var card = payments.FirstOrDefault(x => x.TypeId == (int)PaymentMethodType.HostedPayment || x.TypeId == (int)PaymentMethodType.CardMethod);
                var cardType = card != null ? (PaymentMethodType)card.TypeId : PaymentMethodType.HostedPayment;
                options.Add(new PaymentOption("Credit Card", MobileOrderIconFont.CreditCard, cardType, card?.ProcessorTypeId ?? 0, (int)cardType));
            }

            if (payments.Any(x => x.TypeId == (int)PaymentMethodType.GiftCardMethod))
            {
                options.Add(new PaymentOption("Gift Card", MobileOrderIconFont.Gift, PaymentMethodType.GiftCardMethod, 0, (int)PaymentMethodType.GiftCardMethod));
            }

            if (IsUserSigned && payments.Any(x => x.TypeId == (int)PaymentMethodType.HouseMethod))
            {
                options.Add(new PaymentOption("Store Credit", MobileOrderIconFont.Dolar, PaymentMethodType.HouseMethod, 0, (int)PaymentMethodType.HouseMethod));
            }

            for (int i = 0; i < options.Count; i++)
            {
                options[i].Column = i % 2;
                options[i].Row = i / 2;
            }

            AvailablePaymentMethods = options;

            var allowWallet = Device.RuntimePlatform == Device.iOS ? SessionServices.AllowApplePay
                : Device.RuntimePlatform == Device.Android && SessionServices.AllowGooglePay;
            AllowMobilePayment = allowWallet && DependencyService.Get<IMobilePaymentService>() != null;
        }

        /// <summary>
        /// The parameter is a PaymentOption of the grid, or PaymentMethodType.MobilePayMethod from
        /// the Apple/Google Pay button.
        /// </summary>
        private async Task OnAddPaymentMethod(object param)
        {
            if (BalanceDue <= 0)
            {
                return;
            }

            if (param is PaymentMethodType type && type == PaymentMethodType.MobilePayMethod)
            {
                await AddMobilePayment();
                return;
            }

            if (param is PaymentOption option)
            {
                switch (option.PaymentType)
                {
                    case PaymentMethodType.CashMethod:
                        await AddCashPayment();
                        break;
                    case PaymentMethodType.HostedPayment:
                        await AddHostedPayment(option);
                        break;
                    default:
                        await OpenAddPayment(option);
                        break;
                }
            }
        }

        private async Task AddCashPayment()
        {
            // The contactless switch refuses cash, so cash refuses contactless too.
            if (AdditionalInformation.Contactless)
            {
                await DialogServices.DisplayAlertAsync(string.Empty, "Cash payment not available when the contactless option has been selected", DefaultErrorOkButton);
                return;
            }

            var payment = await new AddCashPaymentDialog().CashPayment(BalanceDue);
            if (payment != null)
            {
                PaymentsUsed.Add(payment);
                UpdateTotals();
            }
        }

        /// <summary>
        /// Sets up a hosted card page for the store and opens it; the page comes back with the
        /// payment. A signed-in user's saved cards go with it.
        /// </summary>
        private async Task AddHostedPayment(PaymentOption option)
        {
            var returnUrl = Configuration.BaseUrl.TrimEnd('/') + HostedPaymentReturnPath;
            var setup = await ExecuteBlocking<string, string, DateTime?, OrderType, string, ResultObjectData<TransactionSetupResponseData>>(
                TransactionServices.TransactionSetup, StorageServices.LatestStore.LocationGuid, returnUrl,
                StorageServices.OrderScheduleTime, StorageServices.OrderType, StorageServices.DeviceId);
            if (!setup.Succeeded)
            {
                return;
            }

            if (!string.IsNullOrEmpty(setup.Result.Message) || setup.Result.Data == null)
            {
                await DialogServices.DisplayAlertAsync(DefaultErrorTitle, setup.Result.Message ?? DefaultErrorMessage, DefaultErrorOkButton);
                return;
            }

            var credit = await LoadUserCredit();
            var parameters = new NavigationParameters
            {
                { "ProcessorTypeId", option.ProcessorTypeId },
                { "Amount", BalanceDue },
                { "UserPayments", credit?.Payments ?? new List<UserPaymentData>() },
                { "Url", setup.Result.Data.Url },
            };

            await NavigationService.NavigateAsync("NavigationPage/" + nameof(HostedPaymentViewModel), parameters, true, true);
        }

        /// <summary>
        /// Card, gift card and store credit are typed on the add payment page.
        /// </summary>
        private async Task OpenAddPayment(PaymentOption option)
        {
            var credit = await LoadUserCredit();
            var parameters = new NavigationParameters
            {
                { "PaymentMethodType", option.PaymentType },
                { "ProcessorTypeId", option.ProcessorTypeId },
                { "Amount", BalanceDue },
                { "UserPayments", credit?.Payments ?? new List<UserPaymentData>() },
                { "HouseCredit", credit?.HouseCredit ?? 0m },
            };

            await NavigationService.NavigateAsync(nameof(AddPaymentViewModel), parameters);
        }

        /// <summary>
        /// A guest has no saved cards or store credit.
        /// </summary>
        private async Task<UserCreditData> LoadUserCredit()
        {
            if (!IsUserSigned)
            {
                return null;
            }

            var result = await ExecuteBlocking<string, UserCreditData>(AccountServices.GetPayments, StorageServices.UserGuid);
            return result.Succeeded ? result.Result : null;
        }

        /// <summary>
        /// Pays the whole balance with the device's wallet. A refused or unpaid answer is shown
        /// with its message.
        /// </summary>
        private async Task AddMobilePayment()
        {
            var mobilePaymentService = DependencyService.Get<IMobilePaymentService>();
            if (mobilePaymentService == null)
            {
                return;
            }

            var amount = BalanceDue;
            MobilePaymentData result;
            try
            {
                result = await mobilePaymentService.ProcessMobilePayment(StorageServices.LatestStore.DivisionName, amount);
            }
            catch (Exception ex)
            {
                CrashesHelper.TrackError(ex);
                result = null;
            }

            if (result == null || result.Result != MobilePaymentResult.Ok || string.IsNullOrEmpty(result.Token))
            {
                await DialogServices.DisplayAlertAsync(string.Empty, string.IsNullOrEmpty(result?.Message) ? "The payment was not completed" : result.Message, DefaultErrorOkButton);
                return;
            }

            // The wallet's token is the reference of the charge, as a transaction id is for a card.
            var isApplePay = Device.RuntimePlatform == Device.iOS;
            PaymentsUsed.Add(ActivePaymentMethod.CreateCardPayment(isApplePay ? PaymentMethodType.ApplePayMethod : PaymentMethodType.GooglePayMethod,
                isApplePay ? "Apple Pay" : "Google Pay", null, result.Token, false, amount));
            UpdateTotals();
        }

        /// <summary>
        /// Edits the amount of an added payment, up to its amount plus the balance due; zero
        /// removes it. A wallet payment was charged for its amount, so it cannot be edited.
        /// </summary>
        private async Task OnSelectPaymentMethod(object param)
        {
            if (param is ActivePaymentMethod payment)
            {
                if (payment.Type == PaymentMethodType.ApplePayMethod || payment.Type == PaymentMethodType.GooglePayMethod
                    || payment.Type == PaymentMethodType.MobilePayMethod)
                {
                    return;
                }

                var result = await new EditAmountDialog().EditAmount(payment.Amount, BalanceDue);
                if (!result.Successed)
                {
                    return;
                }

                if (result.Value == decimal.Zero)
                {
                    PaymentsUsed.Remove(payment);
                }
                else
                {
                    payment.Amount = result.Value;
                }

                UpdateTotals();
            }
        }

        private void OnRemovePayment(object param)
        {
            if (param is ActivePaymentMethod payment)
            {
                PaymentsUsed.Remove(payment);
                UpdateTotals();
            }
        }

        #endregion

        #region Place order

        protected override async Task OnProceedOrder()
        {
            if (AskPersonalInformation && !PersonalInformation.IsValid)
            {
                await DialogServices.DisplayAlertAsync(string.Empty, "Please complete your information", DefaultErrorOkButton);
                return;
            }

            if (!AdditionalInformation.IsValid)
            {
                await DialogServices.DisplayAlertAsync(string.Empty, "Please complete the contact phone and meeting place", DefaultErrorOkButton);
                return;
            }

            if (BalanceDue != 0)
            {
                await DialogServices.DisplayAlertAsync(string.Empty, BalanceDue > 0 ? "Please add a payment for the balance due" : "The payments exceed the total", DefaultErrorOkButton);
                return;
            }

            var store = StorageServices.LatestStore;
            var orderType = StorageServices.OrderType;
            var scheduleTime = StorageServices.OrderScheduleTime;
            if (scheduleTime.HasValue && !store.IsScheduleTimeValid(orderType, scheduleTime.Value))
            {
                await DialogServices.DisplayAlertAsync(string.Empty, "The time selected for your order is no longer available, please choose another one", DefaultErrorOkButton);
                return;
            }

            PersonalInformation.SaveData();
            AdditionalInformation.SaveData();

            if (AskPersonalInformation && PersonalInformation.CreateAccount && !await RegisterOnCheckout())
            {
                return;
            }

            var result = await ExecuteBlocking<OrderData, ResultObjectData<OrderStatusData>>(OrderServices.PlaceOrder, CreateOrder());
            if (!result.Succeeded)
            {
                return;
            }

            // A refusal (400, 422 or 500) comes back as an order status without an order, with
            // the server's message.
            var orderStatus = result.Result?.Data;
            if (orderStatus == null || string.IsNullOrEmpty(orderStatus.OrderGuid)
                || string.Equals(orderStatus.Status, "rejected", StringComparison.OrdinalIgnoreCase))
            {
                var message = orderStatus?.Message ?? result.Result?.Message;
                await DialogServices.DisplayAlertAsync("Unable to place your order", string.IsNullOrEmpty(message) ? DefaultErrorMessage : message, DefaultErrorOkButton);
                return;
            }

            // The order is done: its cart, time, details, tip and payments go.
            StorageServices.CountPlacedOrders++;
            StorageServices.ClearCart();
            SessionServices.ClearOrderSettings();
            SessionServices.ClearPayments();

            var parameters = new NavigationParameters
            {
                { "OrderStatus", orderStatus },
            };
            await NavigationService.NavigateAsync($"/NavigationPage/{nameof(OrderPlacedViewModel)}", parameters);
        }

        /// <summary>
        /// A guest who asked for an account is registered with the typed details before the order
        /// is placed. The session remembers the email, so a second try after a refused order does
        /// not register it again.
        /// </summary>
        private async Task<bool> RegisterOnCheckout()
        {
            var info = PersonalInformation;
            if (SessionServices.RegisteredOnCheckout && SessionServices.EmailRegisteredOnCheckout == info.Email)
            {
                return true;
            }

            if (!RegexHelper.MatchRegisterPassword(info.Password))
            {
                await DialogServices.DisplayAlertAsync(string.Empty, "Password needs to be minimum 7 characters long and contain both letters and number", DefaultErrorOkButton);
                return false;
            }

            var registerData = new RegisterData
            {
                FirstName = info.Name,
                LastName = info.Lastname,
                Email = info.Email,
                MobilePhone = info.Phone,
                Password = info.Password,
                SendEmailNews = info.SendEmailNews,
                SendEmailStatuses = info.SendEmailStatuses,
                SendSmsNews = info.SendSmsNews,
                SendSmsStatuses = info.SendSmsStatuses
            };

            var result = await ExecuteBlocking<RegisterData, ResultMessageData>(OnboardingServices.Register, registerData);
            if (result != null && result.Succeeded && result.Result != null && !string.IsNullOrEmpty(result.Result.Message))
            {
                await DialogServices.DisplayAlertAsync(DefaultErrorTitle, result.Result.Message, DefaultErrorOkButton);
                return false;
            }

            if (!result.Succeeded)
            {
                return false;
            }

            SessionServices.RegisteredOnCheckout = true;
            SessionServices.EmailRegisteredOnCheckout = info.Email;
            return true;
        }

        private OrderData CreateOrder()
        {
            var cart = StorageServices.Cart;
            var orderType = StorageServices.OrderType;
            var scheduleTime = StorageServices.OrderScheduleTime;
            var user = IsUserSigned ? StorageServices.UserData : null;

            var details = new OrderDetailsData
            {
                Address = orderType == OrderType.Delivery ? StorageServices.DeliveryAddress?.ToOrderAddress() : null,
                FirstName = user != null ? user.FirstName : PersonalInformation.Name,
                LastName = user != null ? user.LastName : PersonalInformation.Lastname,
                Email = user != null ? user.Email : PersonalInformation.Email,
                Phone = user != null ? user.MobilePhone : PersonalInformation.Phone,
                Note = cart.Note,
                DriverInstructions = AdditionalInformation.DriverInstructions,
                Contactless = AdditionalInformation.Contactless,
                IsTimed = scheduleTime.HasValue,
                EstimatedOut = scheduleTime,
                Tip = TipAmount
            };

            // The app keeps one seat, so the order has one seat with every line and payment.
            var lineId = 0;
            var seat = new OrderSeatData
            {
                Items = cart.Items.Select(x => OrderItemHelper.CreateOrderItem(++lineId, x)).ToList(),
                Payments = PaymentsUsed.Select(x => new OrderPaymentData
                {
                    TypeId = (int)x.Type,
                    Name = x.Display,
                    Amount = x.Amount,
                    Token = x.SavedCard?.Token,
                    TransactionId = x.TransactionId,
                    Save = x.SaveCard
                }).ToList(),
                Taxes = cart.TaxesRounded
            };

            return new OrderData
            {
                UserGuid = user != null ? StorageServices.UserGuid : null,
                DivisionGuid = StorageServices.LatestStore.LocationGuid,
                OrderType = (int)orderType,
                OrderDetails = details,
                Seats = new List<OrderSeatData> { seat },
                Discounts = CreateOrderDiscounts(cart),
                PromoCodes = cart.GetPromoCodesApplied(),
                Subtotal = SubtotalNoCharges,
                DiscountTotal = cart.GetDiscountAmount(),
                TaxTotal = SalesTax,
                DeliveryCharge = DeliveryFee,
                Total = TotalPrice
            };
        }

        /// <summary>
        /// One entry per deal in the cart, with the units it covers, the amount it took off those
        /// units and the buddy card it used.
        /// </summary>
        private static List<OrderDiscountItem> CreateOrderDiscounts(CartData cart)
        {
            var applied = cart.AppliedDiscounts.Values.SelectMany(x => x).ToList();

            return cart.ActiveDiscounts.Select(x => new OrderDiscountItem
            {
                Items = x.DiscountItems.Select(y => new DiscountItem
                {
                    InternalGuid = y.InternalGuid,
                    ItemGuid = y.ItemGuid,
                    SubitemGuid = y.SubitemGuid,
                    IsQualifier = y.IsQualifier
                }).ToList(),
                Amount = applied.Where(y => x.DiscountItems.Any(z => z.InternalGuid == y.DiscountItemGuid)).Sum(y => y.Discount),
                NumberOfApplications = 1,
                TypeId = x.Discount.Id,
                DiscountCardId = x.BuddyCard?.Id ?? 0,
                CampaignId = x.Discount.CampaignId,
                Name = x.Discount.Name
            }).ToList();
        }

        #endregion
    }
}
