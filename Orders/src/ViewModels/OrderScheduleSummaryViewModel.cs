using Prism.Events;
using Prism.Navigation;

namespace Orders.ViewModels
{
    /// <summary>
    /// The order summary above the cart (OrderScheduleSummary, autowired): what the bar shows, plus
    /// where and when the order is for. A timed order shows its date and the chosen time range;
    /// any other order is for as soon as possible, with the store's estimate.
    /// </summary>
    public class OrderScheduleSummaryViewModel : UserConfigurationBarViewModel
    {
        #region Fields

        private string _location;
        private bool _isTimedOrder;
        private string _orderTime;

        #endregion

        #region Constructors

        public OrderScheduleSummaryViewModel(INavigationService navigationService, IEventAggregator eventAggregator)
            : base(navigationService, eventAggregator)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// The delivery street for delivery, the store's name otherwise.
        /// </summary>
        public string Location
        {
            get => _location;
            set => SetProperty(ref _location, value);
        }

        public bool IsTimedOrder
        {
            get => _isTimedOrder;
            set => SetProperty(ref _isTimedOrder, value);
        }

        public string OrderTime
        {
            get => _orderTime;
            set => SetProperty(ref _orderTime, value);
        }

        #endregion

        #region Methods

        protected override void LoadData()
        {
            base.LoadData();

            Location = IsDelivery ? DeliveryAddress?.StreetAddress : LatestStore?.DivisionName;

            var scheduleTime = StorageServices.OrderScheduleTime;
            IsTimedOrder = scheduleTime.HasValue;
            if (scheduleTime.HasValue)
            {
                var range = StorageServices.OrderScheduleTimeRange;
                OrderTime = string.IsNullOrEmpty(range)
                    ? $"{scheduleTime.Value:ddd, MMM d h:mm tt}"
                    : $"{scheduleTime.Value:ddd, MMM d} {range}";
            }
            else
            {
                var estimate = LatestStore?.EstimatedTime;
                OrderTime = string.IsNullOrEmpty(estimate) ? "ASAP" : $"ASAP ({estimate} min)";
            }
        }

        #endregion
    }
}
