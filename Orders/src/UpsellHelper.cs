/*
 * Finds the first up-sell rule for an item whose source option is selected while its target option
 * is not.
 */
using System.Collections.Generic;
using System.Linq;
using Shared;

namespace Orders
{
    public static class UpsellHelper
    {
        public static ItemUpSell GetModifierUpSell(List<ItemUpSell> upsells, CustomizableItem item)
        {
            // A null upsells list, or no rule for item.Id, yields null.
            var mainItemIdUpSells = upsells?.Where(x => x.MainItemId == item.Id);

            if (mainItemIdUpSells == null || mainItemIdUpSells.Count() == 0)
                return null;

            var allOptions = item.Groups.SelectMany(x => x.Options.Union(x.MoreOptions));

            // For example, a rule from child 5 to child 9 is returned when option 5 is used and
            // option 9 is not.
            return mainItemIdUpSells.FirstOrDefault(
                (x) =>
                    allOptions.Any(y => y.ChildId == x.ChildIdFrom && y.IsUsed)
                    && allOptions.Any(y => y.ChildId == x.ChildIdTo && !y.IsUsed));
        }
    }
}
