/*
 * Page model for adding a card payment, either through a hosted card-entry page or by choosing a
 * saved payment. OnInitialize reads the processor type, the balance due, the user's saved payments
 * and the page URL. The hosted page's callback dictionary is turned into a transaction that
 * enables adding the payment, or it ends with going back when the status is not Complete.
 * OnAddPayment validates the typed amount against the balance and returns the new payment to the
 * previous page through navigation parameters. SelectedTabIndex decides the source: 0 uses the
 * hosted transaction, and any other value uses the selected saved payment.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Navigation;
using Shared;
using Xamarin.Forms;

namespace Orders.ViewModels
{
    public class HostedPaymentViewModel : ViewModelBase
    {
        /// <summary>
        /// nameof gives the literal "HostedPaymentStatus", which is the callback key checked for
        /// the Complete status.
        /// </summary>
        private const string HostedPaymentStatus = nameof(HostedPaymentStatus);
        private const string CompleteStatus = "Complete";

        /// <summary>
        /// Set only by a callback whose status is Complete. CreateHostedPayment reads it.
        /// </summary>
        private HostedPaymentTransaction _transaction;

        private int _processorTypeId;
        private bool _canAddPayment;
        private string _url;
        private string _amount;
        private bool _saveCard;
        private bool _isLoggedUser;
        /// <summary>
        /// Balance due passed in on navigation. OnAddPayment rejects any amount above it.
        /// </summary>
        private decimal _balanceDue;

        //Recurring Payment
        private int _selectedTabIndex;
        private bool _hasSavedPayments;
        private ObservableCollection<SavedPayment> _savedPayments;
        private SavedPayment _selectedSavedPayment;

        #region Propiedades

        public ICommand HpCallbackCommand { get; }
        public ICommand AddPaymentCommand { get; }
        public ICommand SelectSavedPaymentCommand { get; }

        public bool CanAddPayment
        {
            get => _canAddPayment;
            set => SetProperty(ref _canAddPayment, value);
        }

        public string Url
        {
            get => _url;
            set => SetProperty(ref _url, value);
        }

        public string Amount
        {
            get => _amount;
            set => SetProperty(ref _amount, value);
        }

        public bool SaveCard
        {
            get => _saveCard;
            set => SetProperty(ref _saveCard, value);
        }

        public bool IsLoggedUser
        {
            get => _isLoggedUser;
            set => SetProperty(ref _isLoggedUser, value);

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
            // Setting a different payment clears IsSelected on the old one and sets it on the new
            // one, so at most one item shows as selected. Assigning the same item does nothing.
            set
            {
                var conservousSavedPayment = _selectedSavedPayment;

                if (SetProperty(ref _selectedSavedPayment, value))
                {
                    if (conservousSavedPayment != null)
                    {
                        conservousSavedPayment.IsSelected = false;
                    }
                    _selectedSavedPayment.IsSelected = true;
                }
            }
        }

        #endregion

        #region Constructor

        public HostedPaymentViewModel(INavigationService navigationService) : base(navigationService)
        {
            HpCallbackCommand = new XCommand(OnHpCallback);
            AddPaymentCommand = new XCommand(OnAddPayment);
            SelectSavedPaymentCommand = new XCommand(OnSelectSavedPayment);
        }

        #endregion

        #region Prism.Navigation
        protected override void OnInitialize(INavigationParameters parameters)
        {
            // Read first, because LoadUserPayments below filters by processor type.
            _processorTypeId = parameters.GetValue<int>("ProcessorTypeId");

            if (parameters.TryGetValue("Amount", out decimal amount))
            {
                _balanceDue = amount;
                // Amount is the editable text. The decimal is kept separately in _balanceDue as
                // the upper limit.
                Amount = amount.ToString();
            }

            //UserPaymentData
            if (parameters.TryGetValue("UserPayments", out List<UserPaymentData> userPayments))
            {
                LoadUserPayments(userPayments);
            }

            Url = parameters.GetValue<string>(nameof(Url));
            IsLoggedUser = IsUserSigned();

        }

        #endregion

        #region Acciones

        private void LoadUserPayments(List<UserPaymentData> userPayments)
        {
            IEnumerable<UserPaymentData> savedPayments = null;

            // Processor 1 keeps payments marked IsMonetra and processor 3 keeps those marked
            // IsWorldPay. Any other processor shows no saved payments.
            if (_processorTypeId == 1)
            {
                savedPayments = userPayments.Where(x => x.IsMonetra);
            }
            else if (_processorTypeId == 3)
            {
                savedPayments = userPayments.Where(x => x.IsWorldPay);
            }

            // Count() runs the Where filter once, and Select runs it again when the collection is
            // built.
            if (savedPayments != null && savedPayments.Count() > 0)
            {
                SavedPayments = new ObservableCollection<SavedPayment>(savedPayments.Select(x => new SavedPayment(x, _processorTypeId)));
                // The first saved payment is preselected and tab 1 is opened, so a user with saved
                // payments starts on that tab rather than the hosted page.
                SelectedSavedPayment = SavedPayments[0];
                HasSavedPayments = true;
                SelectedTabIndex = 1;
            }
        }

        private async Task OnHpCallback(object param)
        {
            // Any parameter that is not a string dictionary is ignored.
            if (param is Dictionary<string, string> d)
            {
                // A missing status key counts the same as a non-Complete status. For example, a
                // status of "Declined" shows the message if one is present and then leaves the
                // page.
                if (!d.ContainsKey(HostedPaymentStatus) || d[HostedPaymentStatus] != CompleteStatus)
                {
                    // A declined card comes back with the processor's message, which the user sees.
                    var message = GetValue(d, nameof(HostedPaymentTransaction.ExpressResponseMessage));
                    if (!string.IsNullOrEmpty(message))
                    {
                        await DialogServices.DisplayAlertAsync(string.Empty, $"The card payment was not completed: {message}", DefaultErrorOkButton);
                    }

                    await NavigationService.GoBackAsync();
                    return;
                }

                // Text fields missing from the callback become empty strings. Numeric fields that
                // are missing or unparsable become 0.
                _transaction = new HostedPaymentTransaction
                {
                    HostedPaymentStatus = GetValue(d, nameof(HostedPaymentTransaction.HostedPaymentStatus)),
                    TransactionSetupId = GetValue(d, "TransactionSetupID"),
                    TransactionId = GetValue(d, "TransactionID"),
                    ExpressResponseCode = GetIntValue(d, nameof(HostedPaymentTransaction.ExpressResponseCode)),
                    ExpressResponseMessage = GetValue(d, nameof(HostedPaymentTransaction.ExpressResponseMessage)),
                    CVVResponse = GetValue(d, nameof(HostedPaymentTransaction.CVVResponse)),
                    LastFour = GetValue(d, nameof(HostedPaymentTransaction.LastFour)),
                    ValidationCode = GetValue(d, nameof(HostedPaymentTransaction.ValidationCode)),
                    CardLogo = GetValue(d, nameof(HostedPaymentTransaction.CardLogo)),
                    ApprovedAmount = GetDecimalValue(d, nameof(HostedPaymentTransaction.ApprovedAmount)),
                    Bin = GetIntValue(d, nameof(HostedPaymentTransaction.Bin)),
                    NetTranId = GetValue(d, "NetTranID"),
                    TranDT = GetValue(d, nameof(HostedPaymentTransaction.TranDT)),
                    ProcessorTypeId = _processorTypeId
                };

                // Enabled only after a completed callback, since CreateHostedPayment needs
                // _transaction.
                CanAddPayment = true;
            }
        }

        private async Task OnAddPayment()
        {
            // A single leading "$" is stripped before parsing with the current culture, so
            // "$12.50" gives 12.50. Text that does not parse, or parses to zero or less, such as
            // "abc" or "0", is rejected.
            if (!decimal.TryParse(Amount.StartsWith("$") ? Amount.Substring(1) : Amount, out decimal amount) 
                || amount <= decimal.Zero)
            {
                await DialogServices.DisplayAlertAsync(string.Empty,
                    "Invalid amount",
                    DefaultErrorOkButton);            
                return;
            }

            // An amount equal to the balance is allowed. With a balance of 20, 20 passes and 25 is
            // rejected.
            if (amount > _balanceDue)
            {
                await DialogServices.DisplayAlertAsync(string.Empty,
                    "The sum of payments is greater than the total amount",
                    DefaultErrorOkButton);
                return;
            }
            ActivePaymentMethod activePaymentMethod = null;
            // HostedPayment 
            if (SelectedTabIndex == 0)
            {
                activePaymentMethod = CreateHostedPayment(amount);
            }
            //Our Payments
            else
            {
                // On the saved-payments tab with nothing selected, activePaymentMethod stays null
                // and the method returns without navigating.
                if (SelectedSavedPayment != null)  
                {
                    activePaymentMethod = CreateSavedPaymentMethod(SelectedSavedPayment, amount);
                }
            }           

            if (activePaymentMethod == null)
            {
                return;

            }
            // The previous page receives the PaymentAdded flag and the new payment through these
            // keys.
            var navParams = new NavigationParameters
            {
                {"PaymentAdded", true},
                {"Payment", activePaymentMethod }
            };
            await NavigationService.GoBackAsync(navParams);
        }

        private ActivePaymentMethod CreateHostedPayment(decimal amount)
        {
            // The card label is four bullets and the last four digits, so LastFour "4242" gives
            // "•••• 4242". The SaveCard choice is passed along with the payment.
            var method = ActivePaymentMethod.CreateHostedPayment($"•••• {_transaction.LastFour}", _transaction.CardLogo, _transaction.TransactionId, _transaction.NetTranId, SaveCard, _processorTypeId, amount);

            return method;
        }

        private ActivePaymentMethod CreateSavedPaymentMethod(SavedPayment savedPayment, decimal amount)
        {
            var method = ActivePaymentMethod.CreateSavedPayment(savedPayment, amount);

            return method;
        }


        #endregion

        #region Motodos Auxiliares

        /// <summary>
        /// Command para seleccionar Saved Payments
        /// </summary>
        private void OnSelectSavedPayment(object param)
        {
            // Parameters of any other type are ignored.
            if (param is SavedPayment savedPaymentSelected)
            {
                SelectedSavedPayment = savedPaymentSelected;
            }
        }

        /// <summary>
        /// Returns an empty string instead of throwing when the key is absent.
        /// </summary>
        private string GetValue(Dictionary<string, string> dic, string key)
        {
            if (!dic.ContainsKey(key))
            {
                return string.Empty;
            }

            return dic[key];
        }

        private int GetIntValue(Dictionary<string, string> dic, string key)
        {
            if (!dic.ContainsKey(key))
            {
                return 0;
            }

            // TryParse leaves value at 0 when parsing fails, so unparsable text and a missing key
            // both give 0.
            _ = int.TryParse(dic[key], out int value);

            return value;
        }

        private decimal GetDecimalValue(Dictionary<string, string> dic, string key)
        {
            if (!dic.ContainsKey(key))
            {
                return decimal.Zero;
            }

            // Parses with the current culture. A failed parse leaves 0, the same as a missing key.
            _ = decimal.TryParse(dic[key], out decimal value);

            return value;
        }

        #endregion
    }
}
