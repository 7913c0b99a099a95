/*
 * Lets the user pick a store and settle when the order happens, then opens that store's menu.
 * SelectStore first rejects stores closed by reason. It then calls SetTimedOrder, which decides
 * between an immediate order and a scheduled one from the store's open state and the flags for the
 * selected order type. Only after that does it save the store, clear payments and removed
 * discounts, and navigate. The timing logic reads the SelectedOrderType field, not SelectStore's
 * orderType argument, so that property must already hold the intended type.
 */
namespace Orders.ViewModels
{
    using System;
    using System.Threading.Tasks;
    using Orders.Views;
    using Prism.Events;
    using Prism.Navigation;
    using Rg.Plugins.Popup.Services;
    using Shared;

    public class SelectStoreViewModelBase : ViewModelBase
    {
        #region Fields

        private bool _isConfiguringAddressType;

        /// <summary>
        /// Drives the predate and timed checks in SetTimedOrder and the type passed to the
        /// timed-order dialog.
        /// </summary>
        private OrderType _selectedOrderType;

        /// <summary>
        /// When false, an open store never gets the now-or-later prompt and is treated as an
        /// immediate order; it starts true.
        /// </summary>
        protected bool AskOrderTime;

        #endregion

        #region Constructors

        public SelectStoreViewModelBase(
            INavigationService navigationService, IEventAggregator eventAggregator) :
            base(navigationService, eventAggregator)
        {
            AskOrderTime = true;
        }

        #endregion

        #region Properties

        public bool IsConfiguringAddressType
        {
            get { return _isConfiguringAddressType; }
            set { this.SetProperty(ref _isConfiguringAddressType, value); }
        }

        public OrderType SelectedOrderType
        {
            get { return _selectedOrderType; }

            set
            {
                SetProperty(ref _selectedOrderType, value);
                // IsDeliverySelected is derived from this value, so its bindings must be told to
                // refresh as well.
                RaisePropertyChanged(nameof(IsDeliverySelected));
            }
        }

        public bool IsDeliverySelected =>
            SelectedOrderType == OrderType.Delivery;

        #endregion

        #region Methods

        protected override void OnInitialize(INavigationParameters parameters)
        {
            // Only a bool under the key "AskOrderTime" overrides the default; without it the value
            // stays true.
            if (parameters.TryGetValue(nameof(AskOrderTime), out bool askOrderTime))
            {
                AskOrderTime = askOrderTime;
            }

            base.OnInitialize(parameters);
        }

        protected async Task SelectStore(StoreItemData store, OrderType orderType)
        {
            // Checked first, so a store closed by reason leaves storage and navigation untouched.
            if (store.ClosedByReason)
            {
                await DialogServices.DisplayAlertAsync(
                    string.Empty,
                    $"{store.DivisionName} is temporarily unable to receive online orders. Please try again later.",
                    DefaultErrorOkButton);
                return;
            }

            // An open store offers now or later (unless AskOrderTime is off); a closed store goes
            // to the timed-order dialog.
            if (!await SetTimedOrder(store, true))
            {
                // A false result means a dismissed dialog or a store that cannot take this order;
                // nothing has been saved yet.
                IsConfiguringAddressType = false;
                return;
            }

            // Runs only once the order time is settled, so the stored store and schedule always
            // match.
            StorageServices.SetStore(store, orderType);
            SessionServices.ClearPayments();
            SessionServices.ClearRemovedDiscounts();
            // An absolute path starting with "/" makes Prism rebuild the navigation stack from the
            // root.
            await NavigationService.NavigateAsync("/RootMasterDetailViewModel/NavigationPage/NewStoreMenuViewModel");
        }

        protected async Task<bool> AskTimedOrder(StoreItemData store)
        {
            // A null result means the user dismissed the dialog without choosing.
            var timedOrder = await new TimedOrderDialog().TimedOrder(store, _selectedOrderType);
            if (timedOrder == null)
            {
                return false;
            }

            // Adds the two tick counts, so a date at midnight plus a time of 18:30 gives 18:30 on
            // that date; the resulting DateTime's Kind is Unspecified.
            var time = new DateTime(timedOrder.Date.Ticks + timedOrder.Time.Ticks);
            StorageServices.OrderScheduleTime = time;
            StorageServices.OrderScheduleTimeRange = timedOrder.TimeRange;

            return true;
        }

        /// <summary>
        /// Returns true when the order may go ahead with StorageServices' schedule set; mustChoose
        /// false skips the prompt for open stores, and address and deliveryQuoteTime only feed that
        /// prompt.
        /// </summary>
        protected async Task<bool> SetTimedOrder(
            StoreItemData store,
            bool mustChoose,
            string address = "",
            QuoteTime deliveryQuoteTime = null)
        {
            if (store.IsOpen)
            {
                if (AskOrderTime && mustChoose)
                {
                    OrderMomentType selectedMoment;
                    // && binds tighter than ||: if the chosen type allows neither predate nor
                    // timed orders, only Now is possible, so the dialog is skipped.
                    if (_selectedOrderType == OrderType.Delivery &&
                        !store.AllowPredateDelivery &&
                        !store.AllowTimedDelivery ||
                        _selectedOrderType == OrderType.Pickup &&
                        !store.AllowPredatePickup &&
                        !store.AllowTimedPickup)
                    {
                        selectedMoment = OrderMomentType.Now;
                    }
                    else
                    {
                        selectedMoment = await new OrderNowOrLaterDialog()
                            .ChooseMoment(address, deliveryQuoteTime);
                    }

                    // Unspecified means the user closed the dialog without choosing.
                    if (selectedMoment == OrderMomentType.Unspecified)
                    {
                        return false;
                    }
                    else if (selectedMoment == OrderMomentType.Later)
                    {
                        return await AskTimedOrder(store);
                    }
                    else // OrderMomentType.Now
                    {
                        // Clears any schedule left from an earlier Later choice.
                        StorageServices.OrderScheduleTime = null;
                        StorageServices.OrderScheduleTimeRange = string.Empty;
                    }
                }
                else
                {
                    StorageServices.OrderScheduleTime = null;
                    StorageServices.OrderScheduleTimeRange = string.Empty;
                }
            }
            else if (store.ClosedByReason)
            {
                // The message appends the store's StoreStatus text to its name.
                await DialogServices.DisplayAlertAsync(
                    "Temporarily Closed",
                    store.DivisionName + " is " + store.StoreStatus,
                    DefaultErrorOkButton);
                return false;
            }
            else if (_selectedOrderType == OrderType.Delivery &&
                     !store.AllowPredateDelivery &&
                     !store.AllowTimedDelivery ||
                     _selectedOrderType == OrderType.Pickup &&
                     !store.AllowPredatePickup &&
                     !store.AllowTimedPickup)
            {
                // A closed store with no future-order option for this type cannot take the order
                // at all.
                await DialogServices.DisplayAlertAsync(
                    string.Empty,
                    "The store " + store.DivisionName + " is closed and is not accepting timed or predate orders",
                    DefaultErrorOkButton);

                return false;
            }
            else
            {
                // A closed store that accepts future orders must have a time chosen.
                return await AskTimedOrder(store);
            }

            // Reached only on the open-store paths that end as an immediate order.
            return true;
        }

        #endregion
    }
}
