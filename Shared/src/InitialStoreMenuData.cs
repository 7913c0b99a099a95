using System.Collections.Generic;

namespace Shared
{
    /// <summary>
    /// A store's menu for one order type: items, the templates that arrange them into categories,
    /// deals, taxes, payment flags and upsells.
    /// </summary>
    public class InitialStoreMenuData
    {
        public List<ItemData> Items { get; set; }
        public List<TemplateData> Templates { get; set; }
        public List<DiscountData> Discounts { get; set; }
        public List<TaxData> Taxes { get; set; }
        public List<PaymentData> Payments { get; set; }
        public List<HeaderItemData> HeaderItems { get; set; }
        public List<string> ContactlessList { get; set; }
        public string FavoritesImageUrl { get; set; }
        public int InitialTemplateId { get; set; }
        public int SpecialsTemplateId { get; set; }
        public int UpSellTemplateId { get; set; }
        public bool MobileAllowSearch { get; set; }
        public bool AllowApplePayForMobile { get; set; }
        public bool AllowGooglePayForMobile { get; set; }
        public bool AllowCashForDelivery { get; set; }
        public bool AllowCashForPickup { get; set; }
        public bool AllowCreditCardForDelivery { get; set; }
        public bool AllowCreditCardForPickup { get; set; }
        public bool GuestAllowCashPayment { get; set; }
        public List<ItemUpSell> ItemsUpSell { get; set; }
        public List<List<CartButtonUpSell>> CartButtonsUpSell { get; set; }

        /// <summary>
        /// Option upsells offered in the customizer; empty when the menu has none.
        /// </summary>
        public List<ItemUpSell> GetItemsUpSell()
        {
            return ItemsUpSell ?? new List<ItemUpSell>();
        }

        /// <summary>
        /// Cart upsell slots, each a list of candidates in order of preference. Empty slots are
        /// left out, so the result is empty when the menu has none.
        /// </summary>
        public List<List<CartButtonUpSell>> GetCartButtonsUpSell()
        {
            var slots = new List<List<CartButtonUpSell>>();

            if (CartButtonsUpSell != null)
            {
                foreach (var slot in CartButtonsUpSell)
                {
                    if (slot != null && slot.Count > 0)
                    {
                        slots.Add(slot);
                    }
                }
            }

            return slots;
        }
    }

    /// <summary>
    /// When option ChildIdFrom of item MainItemId is chosen and ChildIdTo is not, offer Quantity
    /// of ChildIdTo.
    /// </summary>
    public class ItemUpSell
    {
        public int MainItemId { get; set; }
        public int ChildIdFrom { get; set; }
        public int ChildIdTo { get; set; }
        public double Quantity { get; set; }
    }

    /// <summary>
    /// A cart upsell candidate: Type 1 is a menu item (Id), any other type a template (Id).
    /// </summary>
    public class CartButtonUpSell
    {
        public int Id { get; set; }
        public int Type { get; set; }
    }

    public class TemplateData
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ImageUrl { get; set; }
        public string Message { get; set; }
        public string BannerMedium { get; set; }
        public string BannerVertical { get; set; }
        public List<OptionTemplateData> Options { get; set; }
    }

    /// <summary>
    /// An entry of a template: another template (IsTemplate, TemplateId) or an item (ItemId).
    /// </summary>
    public class OptionTemplateData
    {
        public int TemplateId { get; set; }
        public int ItemId { get; set; }
        public string Name { get; set; }
        public string ImageUrl { get; set; }
        public bool IsTemplate { get; set; }
    }

    /// <summary>
    /// A banner of the menu header; it opens an item, a template or a deal (-1 = none).
    /// </summary>
    public class HeaderItemData
    {
        public string ImageUrl { get; set; }
        public int ItemId { get; set; }
        public int TemplateId { get; set; }
        public int DiscountId { get; set; }
    }

    public class CategoryData
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ImageUrl { get; set; }
        public string Message { get; set; }
        public string BannerMedium { get; set; }
        public string BannerVertical { get; set; }
        public bool IsFavoriteCategory { get; set; }
        public bool ShowCategoryShadows { get; set; }
        public bool IsBusy { get; set; }
    }

    /// <summary>
    /// No caller reads a member of the full menu or of a payment method; they are only passed on.
    /// </summary>
    public class StoreMenuData
    {
    }

    public class PaymentData
    {
        public int TypeId { get; set; }
        public string Name { get; set; }
        public int ProcessorTypeId { get; set; }
    }
}
