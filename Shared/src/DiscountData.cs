using System;
using System.Collections.Generic;

namespace Shared
{
    /// <summary>
    /// A deal. Type is "Percent", "Amount" or "FixedPrice"; Method "Simple" or "SpreadSimple" needs
    /// one fitting section, any other method all sections.
    /// </summary>
    public class DiscountData
    {
        public int Id { get; set; }
        public Guid InternalGuid { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ImageUrl { get; set; }
        public string Badge { get; set; }
        public int DisplayOrder { get; set; }
        public string Type { get; set; }
        public string Method { get; set; }
        public decimal Amount { get; set; }
        public decimal MaxAmount { get; set; }
        public int MaxUses { get; set; }
        public decimal SubtotalRequirement { get; set; }
        public int Rank { get; set; }
        public double CollisionLevel { get; set; }
        public int? CampaignId { get; set; }
        public int? CampaignUsesRemaining { get; set; }
        public bool IsAutomatic { get; set; }
        public bool IsForced { get; set; }
        public bool IsPackage { get; set; }
        public bool IsPinRequired { get; set; }
        public bool IsPromoCode { get; set; }
        public bool ApplyContinuously { get; set; }
        public bool AddonPriceIncluded { get; set; }
        public List<DiscountScheduleData> Schedules { get; set; }
        public List<SectionData> Sections { get; set; }
    }

    /// <summary>
    /// Days and time of day (only the time part of TimeFrom and TimeTo counts) a deal is valid.
    /// </summary>
    public class DiscountScheduleData
    {
        public bool Sunday { get; set; }
        public bool Monday { get; set; }
        public bool Tuesday { get; set; }
        public bool Wednesday { get; set; }
        public bool Thursday { get; set; }
        public bool Friday { get; set; }
        public bool Saturday { get; set; }
        public DateTime TimeFrom { get; set; }
        public DateTime TimeTo { get; set; }
    }

    /// <summary>
    /// A part of a deal, met when its rules form RequiredItems groupings (at most
    /// MaximumGroupings).
    /// </summary>
    public class SectionData
    {
        public int RequiredItems { get; set; }
        public int MaximumGroupings { get; set; }
        public List<RuleData> Rules { get; set; }
    }

    /// <summary>
    /// Which cart units fit a section: by category (when set) or item, optionally size and
    /// toppings; QuantityRequired units qualify and QuantityReceived units get the discount.
    /// </summary>
    public class RuleData
    {
        public int ItemId { get; set; }
        public int CategoryId { get; set; }
        public int SizeId { get; set; }
        public int QuantityRequired { get; set; }
        public int QuantityReceived { get; set; }
        public int FreeAddons { get; set; }
        public double ToppingRequired { get; set; }
        public bool ApplyToQualifiers { get; set; }
        public decimal DiscountReduction { get; set; }
    }
}
