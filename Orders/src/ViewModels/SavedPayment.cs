using Prism.Mvvm;

namespace Orders.ViewModels
{
    /// <summary>
    /// A card the user saved, as a row to pick from on the payment pages.
    /// </summary>
    public class SavedPayment : BindableBase
    {
        private bool _isSelected;

        public SavedPayment(UserPaymentData data, int processorTypeId)
        {
            Data = data;
            ProcessorTypeId = processorTypeId;
        }

        public UserPaymentData Data { get; }
        public int ProcessorTypeId { get; }

        public string Title => $"•••• {Data.LastFour}";
        public string Description => Data.Expiration;
        public string Icon => MobileOrderIconFont.CreditCard;

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
