using System.Threading.Tasks;
using System.Windows.Input;
using Orders.Services.Events;
using Orders.Views;
using Prism.Events;
using Prism.Navigation;
using Shared;

namespace Orders.ViewModels
{
    /// <summary>
    /// The bar above the menu (UserConfigurationBar, autowired): the order type, and the store or
    /// the delivery address, read from storage. Changing the order type opens the store or address
    /// choice for the new type.
    /// </summary>
    public class UserConfigurationBarViewModel : ViewModelBase
    {
        #region Fields

        private string _selectedOrderType;
        private string _orderTypeIcon;
        private bool _isDelivery;
        private DeliveryAddress _deliveryAddress;
        private StoreItemData _latestStore;

        #endregion

        #region Constructors

        public UserConfigurationBarViewModel(INavigationService navigationService, IEventAggregator eventAggregator)
            : base(navigationService, eventAggregator)
        {
            ChangeOrderTypeCommand = new XCommand(OnChangeOrderType);

            // A view gets no navigation callbacks, so the values are read here and again whenever
            // the store, type or address change.
            LoadData();
            EventAggregator?.GetEvent<UpdateUserConfigurationEvent>().Subscribe(LoadData);
        }

        #endregion

        #region Commands

        public ICommand ChangeOrderTypeCommand { get; }

        #endregion

        #region Properties

        public string SelectedOrderType
        {
            get => _selectedOrderType;
            set => SetProperty(ref _selectedOrderType, value);
        }

        public string OrderTypeIcon
        {
            get => _orderTypeIcon;
            set => SetProperty(ref _orderTypeIcon, value);
        }

        public bool IsDelivery
        {
            get => _isDelivery;
            set => SetProperty(ref _isDelivery, value);
        }

        public DeliveryAddress DeliveryAddress
        {
            get => _deliveryAddress;
            set => SetProperty(ref _deliveryAddress, value);
        }

        public StoreItemData LatestStore
        {
            get => _latestStore;
            set => SetProperty(ref _latestStore, value);
        }

        #endregion

        #region Methods

        protected virtual void LoadData()
        {
            // The same text and glyphs as the current order card of the logged-in home.
            var currentOrder = new CurrentOrder { OrderType = StorageServices.OrderType };
            SelectedOrderType = currentOrder.OrderTypeString;
            OrderTypeIcon = currentOrder.Icon;
            IsDelivery = currentOrder.OrderType == OrderType.Delivery;
            DeliveryAddress = StorageServices.DeliveryAddress;
            LatestStore = StorageServices.LatestStore;
        }

        /// <summary>
        /// A different type needs its own store (or address), so the map opens for it as from the
        /// welcome pages; the type is stored once a store is picked there.
        /// </summary>
        private async Task OnChangeOrderType()
        {
            var orderType = await new SelectOrderTypeDialog().ChooseOrderType();
            if (orderType == StorageServices.OrderType)
            {
                return;
            }

            var parameters = await SelectStoreMapViewModel.ParametersFor(orderType);
            if (parameters != null)
            {
                await NavigationService.NavigateAsync(nameof(SelectStoreMapViewModel), parameters);
            }
        }

        #endregion
    }
}
