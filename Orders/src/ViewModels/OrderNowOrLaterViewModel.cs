/*
 * Shows a popup that asks whether to order now or later, and hands the answer back through a
 * TaskCompletionSource supplied by the caller. The caller awaits that task, so its code resumes
 * only once one of the two commands completes it. The constructor fills the delivery address and
 * quote text only when both are given. Either command closes the popup and then sets Now or Later
 * as the result.
 */
using Rg.Plugins.Popup.Services;
using Shared;
using System.Threading.Tasks;
using System.Windows.Input;
using UXDivers.Grial;

namespace Orders.ViewModels
{
    public class OrderNowOrLaterViewModel : ViewModelBase
    {
        #region Private properties
        /// <summary>
        /// Supplied by the caller; this view model only completes it, and the caller's await
        /// resumes with the chosen moment.
        /// </summary>
        private readonly TaskCompletionSource<OrderMomentType> _tsc;

        private string _deliveryQuoteTime;
        private string _address;
        private bool _isDelivery;
        #endregion Private properties

        #region Constructors
        /// <summary>
        /// The <see cref="OrderNowOrLaterViewModel" /> instance initializer
        /// </summary>
        public OrderNowOrLaterViewModel(TaskCompletionSource<OrderMomentType> tsc, string address, QuoteTime deliveryQuoteTime)
        {
            _tsc = tsc;

            // A null address or a null quote leaves IsDelivery false, and then Address,
            // DeliveryQuoteTime and HasIntervalQuoteTime keep their defaults.
            IsDelivery = address != null && deliveryQuoteTime != null;

            if (IsDelivery)
            {
                // Equal low and high quotes mean a single value, e.g. 30 and 30 gives "30", while
                // 20 and 35 gives the range "20-35".
                HasIntervalQuoteTime = deliveryQuoteTime.HighQuote == deliveryQuoteTime.LowQuote ? false : true;

                DeliveryQuoteTime = HasIntervalQuoteTime
                    ? $"{deliveryQuoteTime.LowQuote}-{deliveryQuoteTime.HighQuote}"
                    : $"{deliveryQuoteTime.HighQuote}";

                Address = address;
            }

            ForNowCommand = new XCommand(OnForNow);
            ForLaterCommand = new XCommand(OnForLater);
        }
        #endregion Constructors

        #region Commands
        /// <summary>
        /// The command to select the menu for now
        /// </summary>
        public ICommand ForNowCommand { get; }

        /// <summary>
        /// The command to select the menu for later
        /// </summary>
        public ICommand ForLaterCommand { get; }
        #endregion Commands

        #region Bindable properties
        public bool HasIntervalQuoteTime { get; set; }

        public string DeliveryQuoteTime
        {
            get => _deliveryQuoteTime;
            set => SetProperty(ref _deliveryQuoteTime, value);
        }

        public string Address
        {
            get => _address;
            set => SetProperty(ref _address, value);
        }

        public bool IsDelivery
        {
            get => _isDelivery;
            set => SetProperty(ref _isDelivery, value);
        }
        #endregion Bindable properties

        #region Methods
        private void OnForNow()
        {
            // The pop is not awaited, so the result below is set while the popup may still be
            // closing.
            PopupNavigation.Instance.PopAsync().Forget();

            // TrySetResult means only the first command to run sets the result; a later tap finds
            // the task completed and is ignored rather than throwing.
            _tsc.TrySetResult(OrderMomentType.Now);
        }

        private void OnForLater()
        {
            PopupNavigation.Instance.PopAsync().Forget();

            _tsc.TrySetResult(OrderMomentType.Later);
        }
        #endregion Methods
    }
}
