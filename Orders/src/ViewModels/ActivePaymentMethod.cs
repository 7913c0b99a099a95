/*
 * Holds one payment on the order. Every property but Amount has a private setter, so objects are
 * built only through the four static factories. Each factory fills just the fields its kind of
 * payment uses and leaves the rest at their defaults. Amount alone raises change notifications, so
 * bindings update when it is set later.
 */
using Prism.Mvvm;

namespace Orders.ViewModels
{
    /// <summary>
    /// A payment added to the order at checkout: cash, a card paid through the hosted payment page,
    /// or a saved card, with the amount it covers.
    /// </summary>
    public class ActivePaymentMethod : BindableBase
    {
        private decimal _amount;

        public PaymentMethodType Type { get; private set; }
        public string Display { get; private set; }
        public string CardLogo { get; private set; }
        public string TransactionId { get; private set; }
        public string NetTranId { get; private set; }
        public bool SaveCard { get; private set; }
        public int ProcessorTypeId { get; private set; }
        public UserPaymentData SavedCard { get; private set; }

        public decimal Amount
        {
            get => _amount;
            set => SetProperty(ref _amount, value);
        }

        /// <summary>
        /// Cash keeps only Type, Display and Amount; CardLogo and the transaction fields stay null.
        /// </summary>
        public static ActivePaymentMethod CreateCashPayment(decimal amount)
            => new ActivePaymentMethod { Type = PaymentMethodType.CashMethod, Display = "Cash", Amount = amount };

        /// <summary>
        /// Only hosted payments carry NetTranId alongside TransactionId. This factory and the
        /// saved-card one set ProcessorTypeId; the other factories leave it at 0.
        /// </summary>
        public static ActivePaymentMethod CreateHostedPayment(string display, string cardLogo, string transactionId, string netTranId, bool saveCard, int processorTypeId, decimal amount)
            => new ActivePaymentMethod
            {
                Type = PaymentMethodType.HostedPayment,
                Display = display,
                CardLogo = cardLogo,
                TransactionId = transactionId,
                NetTranId = netTranId,
                SaveCard = saveCard,
                ProcessorTypeId = processorTypeId,
                Amount = amount
            };

        /// <summary>
        /// A card, gift card or store credit charged through the app's own transaction routes.
        /// </summary>
        public static ActivePaymentMethod CreateCardPayment(PaymentMethodType type, string display, string cardLogo, string transactionId, bool saveCard, decimal amount)
            => new ActivePaymentMethod
            {
                Type = type,
                Display = display,
                CardLogo = cardLogo,
                TransactionId = transactionId,
                SaveCard = saveCard,
                Amount = amount
            };

        /// <summary>
        /// A saved card takes its label from the SavedPayment's Title and keeps the whole card
        /// record in SavedCard. It has no TransactionId, and SaveCard stays false.
        /// </summary>
        public static ActivePaymentMethod CreateSavedPayment(SavedPayment savedPayment, decimal amount)
            => new ActivePaymentMethod
            {
                Type = PaymentMethodType.SavedPaymentMethod,
                Display = savedPayment.Title,
                CardLogo = savedPayment.Data.CardLogo,
                ProcessorTypeId = savedPayment.ProcessorTypeId,
                SavedCard = savedPayment.Data,
                Amount = amount
            };
    }
}
