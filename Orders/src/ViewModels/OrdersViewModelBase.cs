/*
 * Provides the shared cart summary and order actions for order screens. UpdateCartStatus reads the
 * stored cart and builds a subtotal from item totals, rounded taxes, delivery charges and any
 * top-up to the delivery minimum. It runs on first initialization and again whenever the page is
 * returned to. DeepValidationCart re-checks each cart item and discount against the store and the
 * cached menu, removes whatever fails, recomputes the total and alerts the user. Subclasses supply
 * OnProceedOrder and may override OnProceedInvalidOrder. LoginCommand opens the login page only
 * for a user who is not signed in.
 */
using Orders.Api.Data;
using Prism.Events;
using Prism.Navigation;
using Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Orders.ViewModels
{
    public abstract class OrdersViewModelBase : ItemViewModelBase
    {
        #region Private properties
        private decimal _cartSubtotalPrice;
        private int _count;
        private bool _thereIsActiveCart;
        #endregion Private properties

        #region Constructors
        /// <summary>
        /// The <see cref="OrdersViewModelBase" /> instance initializer
        /// </summary>
        public OrdersViewModelBase(
            INavigationService navigationService,
            IEventAggregator eventAggregator = null,
            PageMessage pageMessage = PageMessage.None)
            : base(navigationService, eventAggregator, pageMessage)
        {
            // OnProceedOrder is abstract, so what this command does is decided entirely by each
            // subclass.
            ProceedOrderCommand = new XCommand(OnProceedOrder);
            ProceedInvalidOrderCommand = new XCommand(OnProceedInvalidOrder);
            LoginCommand = new XCommand(OnLogin);
        }
        #endregion Constructors

        #region Commands
        /// <summary>
        /// Proceed order command
        /// </summary>
        public ICommand ProceedOrderCommand { get; }

        /// <summary>
        /// Proceed order command
        /// </summary>
        public ICommand ProceedInvalidOrderCommand { get; }

        /// <summary>
        /// Command to signIn
        /// </summary>
        public ICommand LoginCommand { get; }
        #endregion Commands

        #region Bindable properties
        /// <summary>
        /// The cart subtotal price
        /// </summary>
        public decimal CartSubtotalPrice
        {
            get => _cartSubtotalPrice;
            set => SetProperty(ref _cartSubtotalPrice, value);
        }

        /// <summary>
        /// The number of items in the order
        /// </summary>
        public int Count
        {
            get => _count;
            set => SetProperty(ref _count, value);
        }

        /// <summary>
        /// There Is Active Cart
        /// </summary>
        public bool ThereIsActiveCart
        {
            get => _thereIsActiveCart;
            set => SetProperty(ref _thereIsActiveCart, value);
        }

        /// <summary>
        /// This property and the two below are set by UpdateCartStatus and
        /// CheckMinimumDeliveryAmount; unlike the properties above, setting them raises no
        /// PropertyChanged.
        /// </summary>
        public decimal MinimumDeliveryAmount { get; set; }

        public decimal DeliveryFeeIncrement { get; set; }

        public bool ReachMinimumDeliveryAmount { get; set; }

        /// <summary>
        /// Is User Signed
        /// </summary>
        public bool IsUserSigned => ViewModelBase.IsUserSigned();
        #endregion Bindable properties

        #region Methods
        /// <summary>
        /// Called when view model is navigated to.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Only back navigation refreshes here, so returning from another page recomputes
            // totals from storage. The first arrival is handled by OnInitialize.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                UpdateStatus();
            }

            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// Proceed an invalid order by the user
        /// </summary>
        protected virtual void OnProceedInvalidOrder()
        {
        }

        /// <summary>
        /// Proceed order by the user
        /// </summary>
        protected abstract Task OnProceedOrder();

        /// <summary>
        /// Initializes the <see cref="ViewModelBase" />
        /// </summary>
        protected override void OnInitialize(INavigationParameters parameters)
        {
            UpdateStatus();
            base.OnInitialize(parameters);
        }

        private void UpdateStatus()
        {
            UpdateCartStatus();
            // IsUserSigned is computed on each read and has no backing field, so its change has to
            // be raised by hand for bindings to read it again.
            RaisePropertyChanged(nameof(IsUserSigned));
        }

        /// <summary>
        /// Updates the cart status and order based on the cart items
        /// </summary>
        protected void UpdateCartStatus()
        {
            var cart = StorageServices.Cart;
            //Check if active cart
            ThereIsActiveCart = cart != null && cart.Items != null && cart.Items.Count() > 0;

            if (ThereIsActiveCart)
            {
                CartSubtotalPrice = cart.Total;
                // Item taxes are kept apart from the subtotal so that delivery tax can join them
                // before a single rounding.
                var taxOutPrice = cart.GetRoundedTaxesOutPrice();

                if (StorageServices.OrderType == OrderType.Delivery)
                {
                    // Delivery adds both the delivery charge and the tax on it. Pickup and dine-in
                    // orders skip both.
                    taxOutPrice += DeliveryTaxes();
                    CartSubtotalPrice += DeliveryCharges();
                }

                // Rounding applies to the summed tax only. For example, item tax 1.234 plus
                // delivery tax 0.50 gives 1.734, and 1.73 is added.
                CartSubtotalPrice += Math.Round(taxOutPrice, 2);
                // This must run after the subtotal is complete, since it compares the minimum
                // against CartSubtotalPrice.
                CheckMinimumDeliveryAmount();

                // For example, a 15.00 minimum and a 12.40 subtotal give an increment of 2.60 and
                // a subtotal of 15.00. For non-delivery orders the minimum is 0, so this never
                // applies. DeliveryFeeIncrement keeps its old value when the condition fails.
                if (SessionServices.AdjustDeliveryFeeToReachMinimumDelivery && MinimumDeliveryAmount > CartSubtotalPrice)
                {
                    DeliveryFeeIncrement = MinimumDeliveryAmount - CartSubtotalPrice;
                    CartSubtotalPrice += DeliveryFeeIncrement;
                }

                Count = cart.Count;
            }
        }

        /// <summary>
        /// Sums the rates of the delivery address taxes whose code matches the store's
        /// delivery-charge tax code, and treats the total as a percent of the base charge. For
        /// example, a 5.00 charge with rates 5 and 8 gives 13 percent, or 0.65. The result is 0
        /// when the charge isn't taxable, there is no address or taxes, or no code matches. Street
        /// fees from ExtraDeliveryFee are not taxed.
        /// </summary>
        protected decimal DeliveryTaxes()
        {
            var store = StorageServices.LatestStore;
            decimal taxOutPrice = 0;
            if (store.IsDeliveryChargeTaxable)
            {
                var taxCollection = StorageServices.DeliveryAddress?.Taxes?
                                    .Where(x => x.TaxCodeId == store.DeliveryChargeTaxcode);

                if (taxCollection != null && taxCollection.Count() > 0)
                {
                    var taxRate = taxCollection.Sum(x => x.Rate);
                    taxOutPrice = (store.DeliveryCharge * taxRate) / 100;
                }
            }

            return taxOutPrice;
        }

        /// <summary>
        /// Returns the DeliveryCharge
        /// </summary>
        protected decimal DeliveryCharges()
        {
            var store = StorageServices.LatestStore;
            // This is the base store charge plus the street-block fees that are active right now.
            return store.DeliveryCharge + ExtraDeliveryFee(store);
        }

        /// <summary>
        /// Performs a deep validation of the cart. Removing anything that is not valid
        /// </summary>
        protected async Task DeepValidationCart()
        {
            var cart = StorageServices.Cart;
            var locationGuid = StorageServices.LatestStore.LocationGuid;
            var orderType = (int)StorageServices.OrderType;

            //Check Items
            var itemsToRemove = new List<CartItem>();
            // Delivery orders validate against the delivery address's taxes; other order types use
            // the taxes of the cached menu.
            var taxes = orderType == (int)OrderType.Delivery
                ? StorageServices.DeliveryAddress.Taxes
                : SessionServices.CachedMenu.Menu.Taxes; //Taxes at store level

            // Each item is fetched again from the store and checked one at a time. Failing items
            // are only collected here and are removed after the loop.
            foreach (var item in cart.Items)
            {
                try
                {
                    var store = await StoreServices.GetItem(locationGuid, -1, orderType, item.ItemId);

                    //Check out of stock
                    if (store == null || SessionServices.OutOfStockItems.Any(x => x.Id == item.ItemId && x.UnitId == item.SizeId))
                    {
                        itemsToRemove.Add(item);
                        continue;
                    }

                    //Score item
                    var success = CustomizableItem.CompareConfigurator(store, item, SessionServices.OutOfStockItems, taxes);
                    if (!success)
                    {
                        itemsToRemove.Add(item);
                        continue;
                    }

                    // The first shortcut item that is out of stock, has no linked item, or fails
                    // comparison against its parent stops the loop and drops the whole parent
                    // item.
                    foreach (var shortcutItem in item.ShortcutItems)
                    {
                        if (SessionServices.OutOfStockItems.Any(x => x.Id == shortcutItem.ItemId && x.UnitId == shortcutItem.SizeId))
                        {
                            success = false;
                            break;
                        }

                        var linkedItem = await StoreServices.GetLinkedItem(locationGuid, -1, orderType, item.ItemId, shortcutItem.StructureId);

                        if (linkedItem == null || !CustomizableItem.CompareConfigurator(linkedItem, shortcutItem, SessionServices.OutOfStockItems, taxes, item))
                        {
                            success = false;
                            break;
                        }
                    }

                    if (!success)
                    {
                        itemsToRemove.Add(item);
                        continue;
                    }
                }
                catch (Exception ex) when (!(ex is Refit.ApiRequestException))
                {
                    // A request that never got an answer says nothing of the item: it goes up to
                    // the page's load, and the cart stays as it is.
                    itemsToRemove.Add(item);
                }
            }

            //Check discounts
            StorageServices.Cart = cart; //Store cart before removing items
            if (itemsToRemove.Count > 0)
            {
                foreach (var item in itemsToRemove)
                {
                    // Items are removed by their Guid, one at a time, after the loop over the
                    // items has finished.
                    RemoveItemCart(item.Guid);
                }
            }

            var discounts = cart.ActiveDiscounts;
            var discountsToRemove = new List<ActiveDiscount>();
            // A non-promo discount survives only if the cached menu still lists its Id.
            foreach (var discount in discounts.Where(x => x.Discount.IsPromoCode == false))
            {
                if (!SessionServices.CachedMenu.Menu.Discounts.Any(x => x.Id == discount.Discount.Id))
                {
                    discountsToRemove.Add(discount);
                }
            }

            // Each promo code is checked again with the server, one awaited request at a time.
            foreach (var discount in discounts.Where(x => x.Discount.IsPromoCode == true))
            {
                var success = await ValidatePromoCode(discount.PromoCode, locationGuid, orderType);
                if (!success)
                {
                    discountsToRemove.Add(discount);
                }
            }

            foreach (var discount in discountsToRemove)
            {
                RemoveActiveDiscount(discount);
            }

            cart = StorageServices.Cart; //Get cart after remove discounts. Since function is inside it's updating the data stored
            cart.UpdateCartTotal();     //Updated the cart if there is something missing. Like deals that are not allowed to combine.
            StorageServices.Cart = cart;

            // The alert is discarded rather than awaited, so the method returns without waiting
            // for the user to dismiss it.
            if (itemsToRemove.Count > 0 || discountsToRemove.Count > 0)
            {
                //Display a message if any item is been updates
                _ = DialogServices.DisplayAlertAsync(string.Empty, "Please review your cart as some of the items might have been changed", DefaultErrorOkButton);
            }
        }

        /// <summary>
        /// Validates a deal
        /// </summary>
        private async Task<bool> ValidatePromoCode(string promoCode, string locationGuid, int orderType)
        {
            try
            {
                var result = await DiscountServices.GetDeal(locationGuid, orderType, promoCode);
                // A deal counts as valid only with an empty message, non-null data and a nonzero
                // Id; any other answer removes the promo.
                return string.IsNullOrEmpty(result.Message) && result.Data != null && result.Data.Id != 0;
            }
            catch (Exception ex) when (!(ex is Refit.ApiRequestException))
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the extra delivery fee
        /// </summary>
        private decimal ExtraDeliveryFee(StoreItemData store)
        {
            // Adds the DeliveryFee of each street-block status that has no schedule or whose
            // schedule includes the current time. For example, fees of 1.00 and 0.50 where only
            // the first is in schedule give 1.00. A missing DeliveryAddressStatus or street list
            // gives 0.
            decimal result = 0;

            if (store.DeliveryAddressStatus != null)
            {
                //Add fee for the street
                foreach (var status in store.DeliveryAddressStatus.StreetBlockStatuses ?? new List<StreetBlockStatus>())
                {
                    if (status.Schedule == null || StoreHelper.TimeIsInSchedule(status.Schedule, DateTime.Now))
                    {
                        result += status.DeliveryFee;
                    }
                }
            }

            return result;
        }

        private async Task OnLogin()
        {
            // A signed-in user gets no navigation at all.
            if (!IsUserSigned)
            {
                var parameters = new NavigationParameters
                {
                    { "LoginFromPersonal", true }
                };

                // The login page opens modally and is passed the LoginFromPersonal flag.
                await NavigationService.NavigateAsync("LoginViewModel", parameters, useModalNavigation: true);
            }
        }

        private void CheckMinimumDeliveryAmount()
        {
            // Non-delivery orders have no minimum, so they always count as reached.
            if (StorageServices.OrderType != OrderType.Delivery)
            {
                MinimumDeliveryAmount = 0;
                ReachMinimumDeliveryAmount = true;
                return;
            }

            var store = StorageServices.LatestStore;
            decimal minimumDeliveryAmount = store.MinimumDeliveryAmount;

            if (store.DeliveryAddressStatus != null && StorageServices.OrderType == OrderType.Delivery)
            {
                // The effective minimum is the largest of the store minimum, the address minimum
                // and every street minimum active now. For example, 10, 12 and an active 15 give
                // 15.
                minimumDeliveryAmount = Math.Max(minimumDeliveryAmount, store.DeliveryAddressStatus.MinimumDeliveryAmount);

                //Apply the minimum for the street
                foreach (var status in store.DeliveryAddressStatus.StreetBlockStatuses ?? new List<StreetBlockStatus>())
                {
                    if (status.Schedule == null || StoreHelper.TimeIsInSchedule(status.Schedule, DateTime.Now))
                    {
                        minimumDeliveryAmount = Math.Max(minimumDeliveryAmount, status.MinimumDeliveryAmount);
                    }
                }
            }

            MinimumDeliveryAmount = minimumDeliveryAmount;
            // A subtotal equal to the minimum counts as reached.
            ReachMinimumDeliveryAmount = minimumDeliveryAmount > CartSubtotalPrice ? false : true;
        }
        #endregion Methods
    }
}
