/*
 * Holds one discount while it is in use, together with the DiscountItemData entries it currently
 * covers, an optional buddy card and promo code, and whether it was applied automatically. Items
 * are added one at a time and removed either all together or by their InternalGuid.
 */
using System;
using System.Collections.Generic;

namespace Shared
{
    public sealed class ActiveDiscount
    {
        public ActiveDiscount(DiscountData discount)
        {
            InternalGuid = Guid.NewGuid();
            Discount = discount;
            DiscountItems = new List<DiscountItemData>();
        }

        public Guid InternalGuid { get; set; }
        public DiscountData Discount { get; set; }
        public List<DiscountItemData> DiscountItems { get; set; }
        public CardData BuddyCard { get; set; }
        public string PromoCode { get; set; }
        public bool AppliedAutomatically { get; set; }

        public void DisapplyDiscounts()
        {
            DiscountItems.Clear();
        }

        public void DisapplyDiscount(Guid guid)
        {
            // Removes every item whose InternalGuid matches; a guid that matches nothing leaves
            // the list unchanged.
            DiscountItems.RemoveAll(x => x.InternalGuid == guid);
        }

        public void AddDiscountItem(DiscountItemData discountItem)
        {
            DiscountItems.Add(discountItem);
        }
    }
}
