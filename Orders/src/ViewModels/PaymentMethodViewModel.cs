/*
 * Loads the signed-in user's saved cards into a bindable list when the page initializes, and lets
 * a bound command remove a card. Refresh fetches the payments for the stored user guid, wraps each
 * one in a SavedPayment tagged with its processor, and replaces the whole list. Removal asks for
 * confirmation, calls the account service with the same user guid, and then either shows a
 * returned message or reloads the list through Refresh.
 */
using System.Collections.Generic;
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
    /// The signed-in user's saved cards (PaymentMethodPage), with removal.
    /// </summary>
    public class PaymentMethodViewModel : ViewModelBase
    {
        #region Fields

        private List<SavedPayment> _paymentMethods;

        #endregion

        #region Constructors

        public PaymentMethodViewModel(INavigationService navigationService, IEventAggregator eventAggregator)
            : base(navigationService, eventAggregator)
        {
            RemovePaymentCommand = new XCommand(OnRemovePayment);
        }

        #endregion

        #region Commands

        public ICommand RemovePaymentCommand { get; }

        #endregion

        #region Properties

        public List<SavedPayment> PaymentMethods
        {
            get => _paymentMethods;
            // SetProperty raises change notification only when the reference differs, so Refresh
            // assigns a new list instead of editing this one.
            set => SetProperty(ref _paymentMethods, value);
        }

        #endregion

        #region Methods

        protected override Task OnInitializeAsync(INavigationParameters parameters)
        {
            return Refresh();
        }

        private async Task Refresh()
        {
            var credit = await AccountServices.GetPayments(StorageServices.UserGuid);
            // A null response becomes an empty list, so the page shows no cards rather than
            // failing.
            var payments = credit?.Payments ?? new List<UserPaymentData>();

            // Each card belongs to the processor that saved it: 1 Monetra, 3 WorldPay.
            PaymentMethods = payments
                .Select(x => new SavedPayment(x, x.IsMonetra ? (int)ProcessorType.Monetra : x.IsWorldPay ? (int)ProcessorType.WorldPay : (int)ProcessorType.None))
                .ToList();
        }

        /// <summary>
        /// The account keeps its saved card by user only, so removing asks once and then drops it
        /// from the account.
        /// </summary>
        private async Task OnRemovePayment(object param)
        {
            // Any other parameter, including null, does nothing.
            if (param is SavedPayment)
            {
                var confirmed = await DialogServices.DisplayAlertAsync(string.Empty, "Do you want to remove this card?", "Yes", "No");
                if (!confirmed)
                {
                    return;
                }

                var result = await ExecuteBlocking<string, ResultMessageData>(AccountServices.DeleteSavedCreditCard, StorageServices.UserGuid);
                // A non-empty returned message is shown as an alert and the list is left as it is;
                // only a succeeded result without a message reloads the cards.
                if (result != null && result.Succeeded && result.Result != null && !string.IsNullOrEmpty(result.Result.Message))
                {
                    await DialogServices.DisplayAlertAsync(DefaultErrorTitle, result.Result.Message, DefaultErrorOkButton);
                }
                else if (result.Succeeded)
                {
                    await ExecuteBlocking(Refresh);
                }
            }
        }

        #endregion
    }
}
