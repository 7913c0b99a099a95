/*
 * Validates the amount the user typed, then builds an ActivePaymentMethod from either the chosen
 * saved card or the form fields and sends it back with GoBackAsync. OnInitialize must run first:
 * it sets the payment type, balance due, processor and store credit that every later check reads.
 * It also opens the saved-cards tab when matching cards exist. Card and gift card entries are
 * charged through TransactionServices in Charge before a payment object exists, so a declined or
 * refused transaction never reaches the previous page. Store credit and saved cards are built
 * without any call.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Orders.Api.Data;
using Prism.Events;
using Prism.Navigation;
using Shared;

namespace Orders.ViewModels
{
    /// <summary>
    /// Adds one card, gift card or store credit payment typed into the form (tab 0), or a saved
    /// card (tab 1), to the order. Like the hosted payment page it returns the payment to the
    /// previous page with "PaymentAdded" and "Payment".
    /// Parameters: "PaymentMethodType" (CardMethod, GiftCardMethod or HouseMethod), "Amount" (the
    /// balance due), "ProcessorTypeId", "UserPayments" (saved cards) and "HouseCredit".
    /// </summary>
    public class AddPaymentViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// These are set once from the navigation parameters in OnInitialize. _balanceDue stays 0
        /// when no "Amount" is passed, which makes every positive amount too large.
        /// </summary>
        private PaymentMethodType _paymentMethodType;
        private int _processorTypeId;
        private decimal _balanceDue;

        private string _selectedPaymentMethod;
        private string _amount;
        private int _selectedTabIndex;
        private bool _hasSavedPayments;
        private ObservableCollection<SavedPayment> _savedPayments;
        private SavedPayment _selectedSavedPayment;
        private string _cardNumber;
        private string _expirationDate;
        private string _cvv;
        private string _zipcode;
        private bool _saveCard;
        private bool _showSaveCard;
        private string _giftCardNumber;
        private string _code;
        private string _username;
        private decimal _houseCredit;

        #endregion

        #region Constructors

        public AddPaymentViewModel(INavigationService navigationService, IEventAggregator eventAggregator)
            : base(navigationService, eventAggregator)
        {
            AddPaymentCommand = new XCommand(OnAddPayment);
            OnSelectSavedPaymentCommand = new XCommand(OnSelectSavedPayment);
        }

        #endregion

        #region Commands

        public ICommand AddPaymentCommand { get; }
        public ICommand OnSelectSavedPaymentCommand { get; }

        #endregion

        #region Properties

        /// <summary>
        /// The name of the payment type ("CardMethod", "GiftCardMethod", "HouseMethod"), which picks
        /// the form's control template.
        /// </summary>
        public string SelectedPaymentMethod
        {
            get => _selectedPaymentMethod;
            set => SetProperty(ref _selectedPaymentMethod, value);
        }

        public string Amount
        {
            get => _amount;
            set => SetProperty(ref _amount, value);
        }

        public int SelectedTabIndex
        {
            get => _selectedTabIndex;
            set => SetProperty(ref _selectedTabIndex, value);
        }

        public bool HasSavedPayments
        {
            get => _hasSavedPayments;
            set => SetProperty(ref _hasSavedPayments, value);
        }

        public ObservableCollection<SavedPayment> SavedPayments
        {
            get => _savedPayments;
            set => SetProperty(ref _savedPayments, value);
        }

        public SavedPayment SelectedSavedPayment
        {
            get => _selectedSavedPayment;
            set
            {
                var previous = _selectedSavedPayment;
                // SetProperty returns false when the same item is chosen again, so the flags
                // change only on a real change of selection. The previous item is unmarked and the
                // new one marked, which keeps IsSelected on the current choice for the list's
                // look.
                if (SetProperty(ref _selectedSavedPayment, value))
                {
                    if (previous != null)
                    {
                        previous.IsSelected = false;
                    }

                    if (value != null)
                    {
                        value.IsSelected = true;
                    }
                }
            }
        }

        public string CardNumber
        {
            get => _cardNumber;
            set => SetProperty(ref _cardNumber, value);
        }

        public string ExpirationDate
        {
            get => _expirationDate;
            set => SetProperty(ref _expirationDate, value);
        }

        public string CVV
        {
            get => _cvv;
            set => SetProperty(ref _cvv, value);
        }

        public string Zipcode
        {
            get => _zipcode;
            set => SetProperty(ref _zipcode, value);
        }

        public bool SaveCard
        {
            get => _saveCard;
            set => SetProperty(ref _saveCard, value);
        }

        /// <summary>
        /// Only a signed-in user has an account to keep the card in.
        /// </summary>
        public bool ShowSaveCard
        {
            get => _showSaveCard;
            set => SetProperty(ref _showSaveCard, value);
        }

        public string GiftCardNumber
        {
            get => _giftCardNumber;
            set => SetProperty(ref _giftCardNumber, value);
        }

        public string Code
        {
            get => _code;
            set => SetProperty(ref _code, value);
        }

        public string Username
        {
            get => _username;
            set => SetProperty(ref _username, value);
        }

        public decimal HouseCredit
        {
            get => _houseCredit;
            set => SetProperty(ref _houseCredit, value);
        }

        #endregion

        #region Methods

        protected override void OnInitialize(INavigationParameters parameters)
        {
            // A missing type falls back to CardMethod. The enum's name then picks the form
            // template and the title; for example, GiftCardMethod gives "Gift Card".
            if (!parameters.TryGetValue("PaymentMethodType", out _paymentMethodType))
            {
                _paymentMethodType = PaymentMethodType.CardMethod;
            }

            SelectedPaymentMethod = _paymentMethodType.ToString();
            Title = _paymentMethodType == PaymentMethodType.GiftCardMethod ? "Gift Card"
                : _paymentMethodType == PaymentMethodType.HouseMethod ? "Store Credit"
                : "Credit Card";

            // Left at its default when absent. LoadUserPayments compares it with the processor
            // types to filter the saved cards.
            parameters.TryGetValue("ProcessorTypeId", out _processorTypeId);

            if (parameters.TryGetValue("Amount", out decimal amount))
            {
                _balanceDue = amount;
                // The balance due is kept as a decimal for the upper limit and shown as text so
                // the user can lower it.
                Amount = amount.ToString();
            }

            if (parameters.TryGetValue("HouseCredit", out decimal houseCredit))
            {
                HouseCredit = houseCredit;
            }

            // ShowSaveCard also gates the save flag sent with a card transaction, so a guest never
            // asks the server to keep the card.
            ShowSaveCard = IsUserSigned();
            Username = StorageServices.UserData?.UserName;

            // Saved cards are offered for card payments only, filtered by processor as the hosted
            // payment page does.
            if (_paymentMethodType == PaymentMethodType.CardMethod
                && parameters.TryGetValue("UserPayments", out List<UserPaymentData> userPayments))
            {
                LoadUserPayments(userPayments);
            }
        }

        private void LoadUserPayments(List<UserPaymentData> userPayments)
        {
            // Stays null for any processor other than Monetra or WorldPay, so those processors get
            // no saved cards even when the list has entries.
            IEnumerable<UserPaymentData> savedPayments = null;

            if (_processorTypeId == (int)ProcessorType.Monetra)
            {
                savedPayments = userPayments.Where(x => x.IsMonetra);
            }
            else if (_processorTypeId == (int)ProcessorType.WorldPay)
            {
                savedPayments = userPayments.Where(x => x.IsWorldPay);
            }

            if (savedPayments != null && savedPayments.Any())
            {
                // Each card is wrapped with the processor id. The first card is preselected and
                // tab 1 is shown, so the user starts from a saved card. With no match, the tab
                // stays 0 and HasSavedPayments stays false.
                SavedPayments = new ObservableCollection<SavedPayment>(savedPayments.Select(x => new SavedPayment(x, _processorTypeId)));
                SelectedSavedPayment = SavedPayments[0];
                HasSavedPayments = true;
                SelectedTabIndex = 1;
            }
        }

        private void OnSelectSavedPayment(object param)
        {
            // The tapped card arrives as the command parameter; anything else leaves the selection
            // unchanged.
            if (param is SavedPayment savedPayment)
            {
                SelectedSavedPayment = savedPayment;
            }
        }

        private async Task OnAddPayment()
        {
            // Same amount rules as the hosted payment page: one leading "$" is allowed, zero or
            // less is invalid and the balance due is the most.
            var text = Amount ?? string.Empty;
            // Example: "$12.50" loses its "$" and parses to 12.50. "$$5" keeps one "$" and fails
            // to parse. "0" parses but is rejected as zero or less.
            if (!decimal.TryParse(text.StartsWith("$") ? text.Substring(1) : text, out decimal amount)
                || amount <= decimal.Zero)
            {
                await DialogServices.DisplayAlertAsync(string.Empty, "Invalid amount", DefaultErrorOkButton);
                return;
            }

            // Checked after parsing: with 10.00 due, 12.50 is refused here, while 10.00 itself
            // passes.
            if (amount > _balanceDue)
            {
                await DialogServices.DisplayAlertAsync(string.Empty, "The sum of payments is greater than the total amount", DefaultErrorOkButton);
                return;
            }

            ActivePaymentMethod payment = null;
            // Tab 1 is the saved-card list. The payment type is not consulted there, because saved
            // cards are loaded only for card payments.
            if (SelectedTabIndex == 1)
            {
                if (SelectedSavedPayment != null)
                {
                    payment = ActivePaymentMethod.CreateSavedPayment(SelectedSavedPayment, amount);
                }
            }
            else
            {
                // Any type other than gift card or store credit, including the CardMethod default,
                // takes the card form.
                switch (_paymentMethodType)
                {
                    case PaymentMethodType.GiftCardMethod:
                        payment = await CreateGiftCardPayment(amount);
                        break;
                    case PaymentMethodType.HouseMethod:
                        payment = await CreateHousePayment(amount);
                        break;
                    default:
                        payment = await CreateCardPayment(amount);
                        break;
                }
            }

            // Null means a check or the charge stopped the payment. The page stays open with its
            // input so the user can correct it.
            if (payment == null)
            {
                return;
            }

            var parameters = new NavigationParameters
            {
                { "PaymentAdded", true },
                { "Payment", payment }
            };
            await NavigationService.GoBackAsync(parameters);
        }

        private async Task<ActivePaymentMethod> CreateCardPayment(decimal amount)
        {
            // Presence is checked before format, so an empty field gets the "Complete required
            // fields" message rather than the card-details one.
            if (string.IsNullOrEmpty(CardNumber) || string.IsNullOrEmpty(ExpirationDate)
                || string.IsNullOrEmpty(CVV) || string.IsNullOrEmpty(Zipcode))
            {
                await DialogServices.DisplayAlertAsync(string.Empty, "Complete required fields", DefaultErrorOkButton);
                return null;
            }

            if (!RegexHelper.MatchCreditCardNumber(CardNumber) || !RegexHelper.MatchExpirationDate(ExpirationDate)
                || !RegexHelper.MatchCVV(CVV) || !RegexHelper.MatchZipcode(Zipcode))
            {
                await DialogServices.DisplayAlertAsync(string.Empty, "Please review the card details", DefaultErrorOkButton);
                return null;
            }

            // Spaces are stripped from the card number only, so a number typed in groups of four
            // is sent as bare digits. SaveCard is true only for a signed-in user who ticked the
            // box.
            var transaction = new TransactionData
            {
                LocationGuid = StorageServices.LatestStore?.LocationGuid,
                UserGuid = StorageServices.UserGuid,
                Amount = amount,
                CardNumber = CardNumber.Replace(" ", string.Empty),
                ExpirationDate = ExpirationDate,
                Cvv = CVV,
                Zipcode = Zipcode,
                SaveCard = ShowSaveCard && SaveCard
            };

            // The service method is passed as a delegate, so Charge runs card and gift card calls
            // the same way.
            var saved = await Charge(TransactionServices.CreateCardTransaction, transaction);
            // The label is four dots followed by the last four digits. The save flag actually sent
            // is kept as SaveCard on the payment.
            return saved == null
                ? null
                : ActivePaymentMethod.CreateCardPayment(PaymentMethodType.CardMethod, $"•••• {saved.LastFour}", saved.CardLogo, saved.TransactionId, transaction.SaveCard, amount);
        }

        private async Task<ActivePaymentMethod> CreateGiftCardPayment(decimal amount)
        {
            if (string.IsNullOrEmpty(GiftCardNumber) || string.IsNullOrEmpty(Code))
            {
                await DialogServices.DisplayAlertAsync(string.Empty, "Complete required fields", DefaultErrorOkButton);
                return null;
            }

            if (!RegexHelper.MatchGiftCardNumber(GiftCardNumber) || !RegexHelper.MatchGiftCardCode(Code))
            {
                await DialogServices.DisplayAlertAsync(string.Empty, "Please review the gift card details", DefaultErrorOkButton);
                return null;
            }

            var transaction = new TransactionData
            {
                LocationGuid = StorageServices.LatestStore?.LocationGuid,
                UserGuid = StorageServices.UserGuid,
                Amount = amount,
                GiftCardNumber = GiftCardNumber,
                Code = Code
            };

            var saved = await Charge(TransactionServices.CreateGiftCardTransaction, transaction);
            // Gift cards get no logo and are never saved, whatever the form shows.
            return saved == null
                ? null
                : ActivePaymentMethod.CreateCardPayment(PaymentMethodType.GiftCardMethod, $"•••• {saved.LastFour}", null, saved.TransactionId, false, amount);
        }

        /// <summary>
        /// Store credit needs no transaction; the amount must fit in the user's credit.
        /// </summary>
        private async Task<ActivePaymentMethod> CreateHousePayment(decimal amount)
        {
            // This runs after the balance-due check, so store credit is capped by both limits:
            // with 10.00 due and 6.00 credit, 8.00 is refused here. Without a "HouseCredit"
            // parameter the credit stays at 0, so any amount is refused.
            if (amount > HouseCredit)
            {
                await DialogServices.DisplayAlertAsync(string.Empty, "The amount entered exceed the store credit", DefaultErrorOkButton);
                return null;
            }

            // Built with the card factory but with no logo or transaction id, since nothing is
            // charged.
            return ActivePaymentMethod.CreateCardPayment(PaymentMethodType.HouseMethod, "Store Credit", null, null, false, amount);
        }

        /// <summary>
        /// Runs a card or gift card transaction. Returns null after telling the user when it is
        /// refused (the server's text) or declined.
        /// </summary>
        private async Task<SaveTransactionData> Charge(System.Func<TransactionData, Task<ResultObjectData<SaveTransactionData>>> transactionCall, TransactionData transaction)
        {
            // ExecuteBlocking runs the call. When it reports no success, this returns null without
            // a dialog of its own.
            var result = await ExecuteBlocking<TransactionData, ResultObjectData<SaveTransactionData>>(transactionCall, transaction);
            if (!result.Succeeded)
            {
                return null;
            }

            // A non-empty message on the result wrapper is the server refusing the request. It is
            // shown as is, before the transaction data is looked at.
            if (!string.IsNullOrEmpty(result.Result?.Message))
            {
                await DialogServices.DisplayAlertAsync(DefaultErrorTitle, result.Result.Message, DefaultErrorOkButton);
                return null;
            }

            var saved = result.Result?.Data;
            // A missing Data or a false Success counts as a decline. The transaction's own message
            // is shown when it has one; otherwise the default text is shown.
            if (saved == null || !saved.Success)
            {
                await DialogServices.DisplayAlertAsync(DefaultErrorTitle, saved?.Message ?? "The transaction was declined", DefaultErrorOkButton);
                return null;
            }

            return saved;
        }

        #endregion
    }
}
