using System;

namespace Shared
{
    /// <summary>
    /// One discounted unit as an order sends it.
    /// </summary>
    public class DiscountItem
    {
        public Guid InternalGuid { get; set; }
        public Guid ItemGuid { get; set; }
        public Guid SubitemGuid { get; set; }
        public bool IsQualifier { get; set; }
    }

    /// <summary>
    /// One unit of a deal being priced: its price (Amount), the value of its free add-ons, both
    /// together (FullAmount), and the unit's price in the cart (ItemTotalAmount), which caps its
    /// discount.
    /// </summary>
    public class CartDiscountItem
    {
        public CartDiscountItem(DiscountItemData discountItem, decimal amount, decimal freeAddons, decimal itemTotalAmount)
        {
            DiscountItem = discountItem;
            Amount = amount;
            FreeAddons = freeAddons;
            ItemTotalAmount = itemTotalAmount;
        }

        public DiscountItemData DiscountItem { get; }
        public decimal Amount { get; }
        public decimal FreeAddons { get; }
        public decimal FullAmount => Amount + FreeAddons;
        public decimal ItemTotalAmount { get; }
    }
}
