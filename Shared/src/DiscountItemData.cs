/*
 * Links a discount and its rule to one item and sub-item, with a flag marking the entry as a
 * qualifier.
 */
using Newtonsoft.Json;
using System;

namespace Shared
{
    public class DiscountItemData
    {
        /// <summary>
        /// Json.NET uses this constructor, so a deserialized item keeps its saved InternalGuid,
        /// which ActiveDiscount.DisapplyDiscount matches on.
        /// </summary>
        [JsonConstructor]
        public DiscountItemData(Guid internalGuid, Guid itemGuid, Guid subitemGuid, RuleData rule,
            DiscountData discount, bool isQualifier = false)
        {
            InternalGuid = internalGuid;
            ItemGuid = itemGuid;
            SubitemGuid = subitemGuid;
            Rule = rule;
            IsQualifier = isQualifier;
            Discount = discount;
        }

        /// <summary>
        /// Creates a fresh InternalGuid for every new item, so two items built from the same
        /// arguments still differ and can be removed separately.
        /// </summary>
        public DiscountItemData(Guid itemGuid, Guid subitemGuid, RuleData rule, DiscountData discount, bool isQualifier = false)
        {
            InternalGuid = Guid.NewGuid();
            ItemGuid = itemGuid;
            SubitemGuid = subitemGuid;
            Rule = rule;
            IsQualifier = isQualifier;
            Discount = discount;
        }

        /// <summary>
        /// Get-only, so the identity stays fixed after construction.
        /// </summary>
        public Guid InternalGuid { get; }
        public DiscountData Discount { get; set; }
        public Guid ItemGuid { get; set; }
        public Guid SubitemGuid { get; set; }
        public RuleData Rule { get; set; }
        public bool IsQualifier { get; set; }
    }
}
