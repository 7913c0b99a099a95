/*
 * Rebuilds a cart item from saved order item data and the menu item it refers to, reversing what
 * OrderItemHelper produces. CreateCartItem copies fields, resolves the size and applies taxes,
 * then splits the flat option list. Options with no parent shortcut become the item's own options.
 * Each option flagged as a shortcut becomes a nested cart item, built recursively from the options
 * that name it as parent. A separate method turns a card logo string into an integer code.
 */
using Shared;
using System.Collections.Generic;
using System.Linq;

namespace Orders
{
    public static class OrderFormatHelper
    {
        /// <summary>
        /// Returns null when the order's size id is not among the menu item's sizes, so callers
        /// must handle a missing result.
        /// </summary>
        public static CartItem CreateCartItem(ItemData menuItem, OrderItemData item, List<TaxData> taxes)
        {
            // The int cast truncates the quantity, so 2.7 becomes 2, while the totals below use
            // the unconverted quantity.
            var cart = new CartItem
            {
                ItemId = menuItem.Id,
                Quantity = (int)item.Quantity,
                Name = menuItem.Name,
                CategoryId = menuItem.CategoryId,
                TaxCodeId = menuItem.TaxCodeId,
                IsDiscountable = menuItem.IsDiscountable,
                Price = item.Price,
                ShortcutItems = new List<CartItem>()
            };

            var size = menuItem.Sizes.FirstOrDefault(x => x.Id == item.SizeId);
            if (size is null)
            {
                return null;
            }

            cart.SizeId = size.Id;
            cart.SizeName = size.Name;
            cart.PricingRuleId = size.PricingRuleId;


            cart.SetTaxes(taxes);
            cart.SetSubItemsGuid();

            // Options that hang under a shortcut item are left out here; CreateShortcutItems
            // places them under their shortcut.
            cart.Options = CreateConfiguration(item.Options.Where(x => x.ParentShortcutItemId == null));
            // Gets the full option list, because each shortcut's children must be found in it.
            cart.ShortcutItems = CreateShortcutItems(item.Options);
            // Price 5, quantity 2 and option add-ons of 1 and 0.5 give 11.5. Add-ons are counted
            // once whatever the quantity, and shortcut item prices are not included.
            cart.TotalPrice = (item.Price * (decimal)item.Quantity) + cart.Options.Sum(x => x.AddOnPrice);
            // Same figure as TotalPrice; no taxes are added here.
            cart.TotalPriceNoTaxes = (item.Price * (decimal)item.Quantity) + cart.Options.Sum(x => x.AddOnPrice);
            return cart;
        }

        /// <summary>
        /// Maps each order option to a saved option and turns its stored left and right quantities
        /// back into a split choice and a count.
        /// </summary>
        private static List<SavedOption> CreateConfiguration(IEnumerable<OrderItemOptionData> options)
        {
            var savedOptions = new List<SavedOption>();
            foreach (var option in options)
            {
                var savedOption = new SavedOption
                {
                    Name = option.Name,
                    ItemId = option.ItemId,
                    ParentItemId = option.ParentItemId,
                    Quantity = option.Quantity,
                    Attributes = option.Attributes.Select(x => new SavedAttribute(x.Id, new AttributeItem
                    {
                        Id = x.Id,
                        Name = x.Name,
                    })).ToList(),
                    IsLinked = option.IsLinked,
                    IsShortCut = option.IsShortcut,
                    ChildId = option.Id,
                    ParentChildId = option.ParentId,
                    StructureId = option.StructureId,
                    AddOnPrice = option.Price,
                    SizeId = option.SizeId,
                    Upsell = option.Upsell
                };

                // A zero left side means right-only: RightQuantity 2 gives SplitOption.Right with
                // Quantity 1, which undoes the doubling in OrderItemHelper. The light option is
                // looked up from the undivided side value. Both sides zero also land here, giving
                // a right-side option with Quantity 0.
                if (option.LeftQuantity == 0)
                {
                    savedOption.SplitOption = SplitOption.Right;
                    savedOption.Quantity = option.RightQuantity / 2;
                    savedOption.LightOption = LightOptionHelper.GetLightOption(option.RightQuantity);
                }
                else if (option.RightQuantity == 0)
                {
                    savedOption.SplitOption = SplitOption.Left;
                    savedOption.Quantity = option.LeftQuantity / 2;
                    savedOption.LightOption = LightOptionHelper.GetLightOption(option.LeftQuantity);
                }
                else if (option.LeftQuantity != option.RightQuantity)
                {
                    // Both sides are non-zero and differ, so both values are kept as they are;
                    // SplitOption and Quantity keep what the initializer set.
                    savedOption.IsAdvanceHalfAndHalfEnabled = true;
                    savedOption.LeftQuantity = option.LeftQuantity;
                    savedOption.RightQuantity = option.RightQuantity;
                    savedOption.LeftLightOption = LightOptionHelper.GetLightOption(option.LeftQuantity);
                    savedOption.RightLightOption = LightOptionHelper.GetLightOption(option.RightQuantity);
                }
                else
                {
                    // Equal non-zero sides mean the whole option: left 1 and right 1 give Whole
                    // with the option's own Quantity.
                    savedOption.SplitOption = SplitOption.Whole;
                    savedOption.Quantity = option.Quantity;
                    savedOption.LightOption = LightOptionHelper.GetLightOption(option.Quantity);
                }

                savedOptions.Add(savedOption);
            }

            return savedOptions;
        }

        /// <summary>
        /// Every option flagged as a shortcut in the given list becomes a cart item; its children
        /// are the options whose ParentShortcutItemId equals its ItemId.
        /// </summary>
        private static List<CartItem> CreateShortcutItems(IEnumerable<OrderItemOptionData> options)
        {
            var shortcutItems = new List<CartItem>();
            foreach (var shortcutItem in options.Where(x => x.IsShortcut))
            {
                var list = options.Where(x => x.ParentShortcutItemId == shortcutItem.ItemId);
                var item = CreateShortcutItem(shortcutItem, list);
                shortcutItems.Add(item);
            }

            return shortcutItems;
        }

        /// <summary>
        /// Builds one shortcut cart item recursively: non-shortcut children become its options, and
        /// shortcut children become nested cart items built the same way.
        /// </summary>
        private static CartItem CreateShortcutItem(OrderItemOptionData item, IEnumerable<OrderItemOptionData> options)
        {
            // TotalPrice is only the unit price here; quantity and option prices are not added.
            var cart = new CartItem
            {
                ItemId = item.ItemId,
                Quantity = (int)item.Quantity,
                Name = item.Name,
                SizeId = item.SizeId,
                Price = item.Price,
                ShortcutItems = new List<CartItem>(),
                TotalPrice = item.Price,
                Options = new List<SavedOption>(),
                StructureId = item.StructureId,
            };

            foreach (var o in options.Where(x => !x.IsShortcut))
            {
                // Unlike CreateConfiguration, side values are copied unchanged and Quantity is not
                // halved. Left 2 and right 0 give SplitOption.Left, and both zero give Whole.
                var option = new SavedOption
                {
                    Name = o.Name,
                    ItemId = o.ItemId,
                    ParentItemId = o.ParentItemId,
                    Quantity = o.Quantity,
                    Attributes = o.Attributes.Select(x => new SavedAttribute(x.Id, new AttributeItem
                    {
                        Id = x.Id,
                        Name = x.Name,
                    })).ToList(),
                    IsLinked = o.IsLinked,
                    IsShortCut = o.IsShortcut,
                    ChildId = o.Id,
                    ParentChildId = o.ParentId,
                    StructureId = o.StructureId,
                    SplitOption = o.LeftQuantity > 0 && o.RightQuantity == 0 ? SplitOption.Left :
                                  o.RightQuantity > 0 && o.LeftQuantity == 0 ? SplitOption.Right : SplitOption.Whole,
                    LeftQuantity = o.LeftQuantity,
                    RightQuantity = o.RightQuantity,
                    IsAdvanceHalfAndHalfEnabled = o.LeftQuantity > 0 && o.RightQuantity > 0 && o.LeftQuantity != o.RightQuantity,
                    LeftLightOption = LightOptionHelper.GetLightOption(o.LeftQuantity),
                    RightLightOption = LightOptionHelper.GetLightOption(o.RightQuantity),
                    SizeId = o.SizeId
                };


                cart.Options.Add(option);
            }

            // Nested shortcuts search for their own children only within this shortcut's child
            // list.
            foreach (var shortcutItem in options.Where(x => x.IsShortcut))
            {
                var list = options.Where(x => x.ParentShortcutItemId == shortcutItem.ItemId);
                cart.ShortcutItems.Add(CreateShortcutItem(shortcutItem, list));
            }

            return cart;
        }

        /// <summary>
        /// A numeric string is returned directly, so "7" gives 7 without consulting the enum.
        /// Otherwise the upper-cased text must name a CardLogo member. Null, empty or unmatched
        /// text gives null.
        /// </summary>
        public static int? GetCardLogoAsInteger(string cardLogo)
        {
            if (string.IsNullOrEmpty(cardLogo))
            {
                return null;
            }

            if (int.TryParse(cardLogo, out int result))
            {
                return result;
            }

            if (System.Enum.TryParse(cardLogo.ToUpper(), out CardLogo logo))
            {
                return (int?)logo;
            }

            return null;
        }
    }
}
