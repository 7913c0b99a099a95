/*
 * Builds menu, option and tax data in the shapes the shared ordering code takes, and adds
 * extension helpers that customise an item, find its options by name, put it in a cart and apply a
 * deal. AddToCart sets the line's taxes, then the sub-item ids, adds the line and re-evaluates the
 * cart's discounts. ApplyDeal asks DiscountHandler about a deal and changes the cart only when the
 * answer is Apply; any other answer is returned for the test to inspect.
 */
using System.Collections.Generic;
using System.Linq;
using Shared;

namespace Orders.Tests
{
    /// <summary>
    /// A small menu built the way the store API sends it: a pizza (Small 11 at 10.00, Large 12 at
    /// 14.00) with toppings, sauces and halves, a side, and the taxes of tax code 1.
    /// </summary>
    static class Menu
    {
        /// <summary>
        /// These ids serve as size ids and as units of measure. Options match a pizza size through
        /// the same value.
        /// </summary>
        public const int Small = 11;
        public const int Large = 12;

        /// <summary>
        /// Any id other than Small is named Large, so the side's size 21 is also named Large.
        /// </summary>
        public static SizeDetailData Size(int id, decimal price, bool isDefault = false) =>
            new SizeDetailData { Id = id, SizeId = id, UnitOfMeasureId = id, Name = id == Small ? "Small" : "Large", Price = price, IsDefault = isDefault };

        /// <summary>
        /// An option priced per item size: small price, large price (remove price is half).
        /// </summary>
        public static ItemOptionData Option(int itemId, string name, string type, decimal small, decimal large, double defaultQuantity = 0, double maximum = 3) =>
            new ItemOptionData
            {
                ItemId = itemId,
                ChildId = itemId * 10,
                Name = name,
                InterfaceType = type,
                IsOption = true,
                DefaultQuantity = defaultQuantity,
                Maximum = maximum,
                Sizes = new List<SizeDetailData>
                {
                    new SizeDetailData { Id = itemId * 100 + Small, UnitOfMeasureId = Small, AddPrice = small, RemovePrice = small / 2 },
                    new SizeDetailData { Id = itemId * 100 + Large, UnitOfMeasureId = Large, AddPrice = large, RemovePrice = large / 2 },
                },
            };

        /// <summary>
        /// Minimum and maximum limit the total quantity across the group's options.
        /// </summary>
        public static ItemOptionData Group(int itemId, string name, double minimum, double maximum, params ItemOptionData[] options) =>
            new ItemOptionData { ItemId = itemId, ChildId = itemId * 10, Name = name, Minimum = minimum, Maximum = maximum, Options = options.ToList() };

        /// <summary>
        /// Large at 14.00 is the default size, so a customised pizza starts out large.
        /// </summary>
        public static ItemData Pizza(params ItemOptionData[] groups) =>
            new ItemData
            {
                Id = 1001,
                Name = "Pizza",
                CategoryId = 1,
                TaxCodeId = 1,
                IsDiscountable = true,
                Sizes = new List<SizeDetailData> { Size(Small, 10.00m), Size(Large, 14.00m, true) },
                Options = groups.ToList(),
            };

        /// <summary>
        /// Pepperoni is on by default; one topping is free.
        /// </summary>
        public static ItemOptionData Toppings()
        {
            // The group allows zero to three toppings in total.
            var group = Group(100, "Toppings", 0, 3,
                Option(101, "Pepperoni", "QuantitySelector", 1.00m, 1.50m, defaultQuantity: 1),
                Option(102, "Olives", "QuantitySelector", 1.00m, 1.50m),
                Option(103, "Mushrooms", "QuantitySelector", 0.80m, 1.20m));
            // The first topping costs nothing; any topping beyond it is charged its price for the
            // size.
            group.FreeOptions = 1;
            return group;
        }

        /// <summary>
        /// The side has a single size, 21, which is also its default.
        /// </summary>
        public static ItemData Side(decimal price) =>
            new ItemData
            {
                Id = 2001,
                Name = "Wings",
                CategoryId = 2,
                TaxCodeId = 1,
                IsDiscountable = true,
                Sizes = new List<SizeDetailData> { Size(21, price, true) },
                Options = new List<ItemOptionData>(),
            };

        /// <summary>
        /// Tax code 1, used by both Pizza and Side, has two taxes, one of them included in the
        /// price. The drink tax uses code 2, which neither item has. This single list is shared by
        /// every call that passes no taxes.
        /// </summary>
        public static readonly List<TaxData> Taxes = new List<TaxData>
        {
            new TaxData { TaxId = 1, TaxCodeId = 1, Name = "Sales Tax", Rate = 9.5m },
            new TaxData { TaxId = 2, TaxCodeId = 1, Name = "City Tax", Rate = 5m, IsIncludedInPrice = true },
            new TaxData { TaxId = 3, TaxCodeId = 2, Name = "Drink Tax", Rate = 20m },
        };

        public static CustomizableItem Customize(ItemData item) =>
            new CustomizableItem(item, new List<OutOfStockItemData>());

        /// <summary>
        /// First throws when no option has the name, and the cast throws when the option is of
        /// another type.
        /// </summary>
        public static T Find<T>(this CustomizableItem item, string name) where T : OptionBase =>
            (T)item.Groups.SelectMany(x => x.AllOptions).First(x => x.Name == name);

        /// <summary>
        /// Adds a configured item to the cart as the customizer and the cart page do.
        /// </summary>
        public static CartItem AddToCart(this CartData cart, CustomizableItem item, List<TaxData> taxes = null)
        {
            // Taxes are set before the line goes into the cart, and discounts are evaluated only
            // after it is added, so the evaluation sees the new line.
            var cartItem = item.CreateCartItem(null, UpsellSource.Manual);
            cartItem.SetTaxes(taxes ?? Taxes);
            cartItem.SetSubItemsGuid();
            cart.AddItem(cartItem);
            DiscountHandler.EvaluateCurrentCart(cart);
            return cartItem;
        }

        /// <summary>
        /// Applies a deal once, as the deals page does after DiscountHandler says Apply.
        /// </summary>
        public static DiscountResult ApplyDeal(this CartData cart, DiscountData deal, string promoCode = "")
        {
            var result = DiscountHandler.TryAddDiscount(deal, cart, promoCode: promoCode);
            // Only an Apply result changes the cart. A refusal leaves the cart as it was and is
            // just returned.
            if (result.Result == DiscountResultType.Apply)
            {
                cart.ActivateDiscount(result.ActiveDiscount);
                cart.AddActiveDiscount(result.ActiveDiscount);
            }

            return result;
        }
    }
}
