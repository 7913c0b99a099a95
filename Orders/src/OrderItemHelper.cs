/*
 * Turns a cart item into order item data, flattening its own options and the options of each
 * direct shortcut item into one list. Shortcut options are tagged with their shortcut's item id,
 * so the list can be split again when a cart item is rebuilt. Split and half-and-half choices are
 * encoded as left and right quantities whose average is the overall quantity.
 */
using Shared;
using System.Collections.Generic;
using System.Linq;

namespace Orders
{
    public static class OrderItemHelper
    {
        /// <summary>
        /// i becomes the order item Id, so the caller decides the numbering; special instructions
        /// start empty.
        /// </summary>
        public static OrderItemData CreateOrderItem(int i, CartItem value)
        {
            var item = new OrderItemData
            {
                Id = i,
                ItemId = value.ItemId,
                Name = value.Name,
                Price = value.UnitPrice,
                Quantity = value.Quantity,
                SizeId = value.SizeId,
                PricingRuleId = value.PricingRuleId,
                SpecialInstructions = string.Empty,
                ItemGuid = value.Guid,
                CategoryId = value.CategoryId,
                UpsellSource = value.UpsellSource
            };

            var itemOptionData = new List<OrderItemOptionData>();
            foreach (var option in value.Options)
            {
                itemOptionData.Add(CreateOrderItemOption(option, item.ItemId, false));
            }

            // Only the options of direct shortcut items are copied; shortcut items nested inside
            // them are not visited.
            foreach (var cartItem in value.ShortcutItems)
            {
                foreach (var option in cartItem.Options)
                {
                    itemOptionData.Add(CreateOrderItemOption(option, cartItem.ItemId, true));
                }
            }

            item.Options = itemOptionData;

            // A manual source is promoted when any option is an upsell; any other source is kept.
            if (item.UpsellSource == UpsellSource.Manual)
            {
                if (itemOptionData.Any(x => x.Upsell))
                {
                    item.UpsellSource = UpsellSource.HasUpSellOption;
                }
            }

            return item;
        }

        /// <summary>
        /// parentLinkedItemId is the main item's id for its own options and the shortcut's id for
        /// shortcut options.
        /// </summary>
        public static OrderItemOptionData CreateOrderItemOption(SavedOption option, int parentLinkedItemId, bool isShortcut)
        {
            double leftQuantity;
            double rightQuantity;

            if (option.IsAdvanceHalfAndHalfEnabled)
            {
                leftQuantity = option.LeftQuantity;
                rightQuantity = option.RightQuantity;
            }
            else if (option.IsSplited)
            {
                // Any split other than Left is treated as right-side.
                if (option.SplitOption == SplitOption.Left)
                {
                    leftQuantity = option.Quantity * 2;
                    rightQuantity = 0;
                }
                else
                {
                    rightQuantity = option.Quantity * 2;
                    leftQuantity = 0;
                }
            }
            else
            {
                leftQuantity = option.Quantity;
                rightQuantity = option.Quantity;
            }

            // One-sided quantities are doubled so that this average holds. Quantity 1 on the left
            // gives left 2, right 0 and (2 + 0) / 2 = 1; a whole option of 3 gives 3, 3 and 3.
            var okQuantity = (leftQuantity + rightQuantity) / 2;
            // Attributes with no selected value are dropped, and a null attribute list stays null.
            var itemOption = new OrderItemOptionData
            {
                ItemId = option.ItemId,
                Quantity = okQuantity,
                Name = option.Name,
                Price = option.AddOnPrice,
                Attributes = option.Attributes?.Where(y => y.SelectedAttribute != null).Select(y => new AttributeData
                {
                    Id = y.SelectedAttribute.Id,
                    Name = y.SelectedAttribute.Name
                }).ToList(),
                IsLinked = option.IsLinked,
                LeftQuantity = leftQuantity,
                RightQuantity = rightQuantity,
                ParentId = option.ParentChildId,
                StructureId = option.StructureId,
                Id = option.ChildId,
                ParentItemId = option.ParentItemId,
                IsShortcut = option.IsShortCut,
                ParentLinkedItemId = parentLinkedItemId,
                SizeId = option.SizeId,
                Upsell = option.Upsell
            };

            // Only shortcut options get ParentShortcutItemId, which CreateCartItem uses to keep
            // them out of the item's own options.
            if (isShortcut)
            {
                itemOption.ParentShortcutItemId = parentLinkedItemId;
            }

            return itemOption;
        }
    }
}
