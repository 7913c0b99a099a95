/*
 * Provides shared cart helpers for item pages. Every add, edit or remove follows the same
 * sequence: it turns off the delivery-fee top-up flag and clears the removed discounts. It then
 * changes the cart taken from storage, re-runs discount and automatic-deal evaluation on it, and
 * assigns it back to storage. It also removes cart items left untouched for more than a day,
 * refreshes the out-of-stock list, and lets subclasses update their menus through
 * UpdateMenuOutOfStock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Events;
using Prism.Navigation;
using Shared;
using UXDivers.Grial;

namespace Orders.ViewModels
{
    public class ItemViewModelBase : DealViewModelBase
    {
        public ItemViewModelBase(INavigationService navigationService, IEventAggregator eventAggregator = null, PageMessage pageMessage = PageMessage.None) 
               : base(navigationService, eventAggregator, pageMessage) 
        { 
        }
        
        /// <summary>
        /// Does nothing by default; it is run on a background task after each successful
        /// out-of-stock refresh.
        /// </summary>
        protected virtual void UpdateMenuOutOfStock() { }

        protected void AddItemsCart(List<CartItem> items)
        {
            var now = DateTime.Now;
            // All items in one batch share the same timestamp, which RemoveObsoleteItems later
            // checks against.
            items.ForEach(x => x.UpdatedTime = now);

            SessionServices.AdjustDeliveryFeeToReachMinimumDelivery = false;
            SessionServices.ClearRemovedDiscounts();

            var cart = StorageServices.Cart;

            cart.AddItems(items, default(Guid));

            DiscountHandler.EvaluateCurrentCart(cart);
            EvaluateAutomaticDeals(cart);

            StorageServices.Cart = cart;
        }

        protected void AddItemCart(CartItem item)
        {
            item.UpdatedTime = DateTime.Now;

            SessionServices.AdjustDeliveryFeeToReachMinimumDelivery = false;
            SessionServices.ClearRemovedDiscounts();

            var cart = StorageServices.Cart;

            cart.AddItem(item, default(Guid));

            DiscountHandler.EvaluateCurrentCart(cart);
            EvaluateAutomaticDeals(cart);

            StorageServices.Cart = cart;
        }

        protected void RemoveItemCart(Guid guid)
        {
            SessionServices.AdjustDeliveryFeeToReachMinimumDelivery = false;
            SessionServices.ClearRemovedDiscounts();

            var cart = StorageServices.Cart;

            cart.RemoveItem(guid);

            DiscountHandler.EvaluateCurrentCart(cart);
            EvaluateAutomaticDeals(cart);

            StorageServices.Cart = cart;
        }

        protected void EditItemCart(CartItem item)
        {
            SessionServices.AdjustDeliveryFeeToReachMinimumDelivery = false;
            SessionServices.ClearRemovedDiscounts();

            var cart = StorageServices.Cart;

            cart.EditItem(item);

            DiscountHandler.EvaluateCurrentCart(cart);
            EvaluateAutomaticDeals(cart);

            StorageServices.Cart = cart;
        }

        protected void RemoveObsoleteItems()
        {
            // A copied list is iterated, so RemoveItemCart can change the cart during the loop; a
            // null cart or item list does nothing.
            var items = StorageServices.Cart?.Items?.ToList();
            if (items == null)
            {
                return;
            }

            foreach (var item in items)
            {
                // An item last updated 25 hours ago is removed; one updated 23 hours ago stays.
                if (item.UpdatedTime.AddDays(1) < DateTime.Now)
                {
                    RemoveItemCart(item.Guid);
                }
            }
        }

        protected async Task UpdateOutOfStockItems()
        {
            var result = await ExecuteBackground<string, List<OutOfStockItemData>>(StoreServices.OutOfStockItems, StorageServices.LatestStore.LocationGuid);
            if (result.Succeeded)
            {
                SessionServices.OutOfStockItems = result.Result;
                Task.Run(UpdateMenuOutOfStock).Forget();
            }
        }
    }
}
