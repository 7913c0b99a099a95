using System.Collections.Generic;

namespace Shared
{
    /// <summary>
    /// A menu item with its sizes and its tree of option groups.
    /// </summary>
    public class ItemData
    {
        public int Id { get; set; }
        public int ItemId { get; set; }
        public int OrderItemId { get; set; }
        public int CategoryId { get; set; }
        public int StructureId { get; set; }
        public int TaxCodeId { get; set; }
        public int ViewOrder { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ImageUrl { get; set; }
        public string CalorieText { get; set; }
        public string Badge { get; set; }
        public string PriceText { get; set; }
        public decimal DefaultPrice { get; set; }
        public bool IsTemplate { get; set; }
        public bool IsDiscountable { get; set; }
        public bool AllowChildDeductions { get; set; }
        public bool UnConfigurable { get; set; }
        public bool ShowItemShadows { get; set; }
        public bool IsBusy { get; set; }
        public List<SizeDetailData> Sizes { get; set; }
        public List<ItemOptionData> Options { get; set; }
    }

    /// <summary>
    /// A size of an item (Price) or of an option (AddPrice, RemovePrice, keyed by the item size in
    /// UnitOfMeasureId).
    /// </summary>
    public class SizeDetailData
    {
        public int Id { get; set; }
        public int SizeId { get; set; }
        public int LineId { get; set; }
        public int UnitOfMeasureId { get; set; }
        public int PricingRuleId { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
        public decimal AddPrice { get; set; }
        public decimal RemovePrice { get; set; }
        public bool IsDefault { get; set; }
    }

    /// <summary>
    /// A node of an item's option tree: a group when any child is an option, else an option.
    /// </summary>
    public class ItemOptionData
    {
        public int ItemId { get; set; }
        public int ChildId { get; set; }
        public int StructureId { get; set; }
        public string Name { get; set; }
        public string InterfaceType { get; set; }
        public string NumberOfLightOptions { get; set; }
        public double Minimum { get; set; }
        public double Maximum { get; set; }
        public double DefaultQuantity { get; set; }
        public double FreeOptions { get; set; }
        public int? MaximumOptions { get; set; }
        public bool IsOption { get; set; }
        public bool IsShortCut { get; set; }
        public bool OutOfStock { get; set; }
        public bool RequireSelection { get; set; }
        public bool ShowExpanded { get; set; }
        public bool ShowNone { get; set; }
        public bool? IsRecommended { get; set; }
        public LightOption LightOption { get; set; }
        public PricingSchemeEnum PricingSchemeEnum { get; set; }
        public List<SizeDetailData> Sizes { get; set; }
        public List<ItemOptionData> Options { get; set; }
        public List<PriceDeductionData> PriceDeductions { get; set; }
        public List<AttributeData> AttributeGroups { get; set; }
    }

    /// <summary>
    /// Money off the group's NumberOfChildren-th option for one item size.
    /// </summary>
    public class PriceDeductionData
    {
        public int SizeId { get; set; }
        public double NumberOfChildren { get; set; }
        public decimal Deduction { get; set; }
    }

    public class AttributeData
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public List<AttributeItem> Attributes { get; set; }
    }

    public class AttributeItem
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// An item (Id) or option (Id) that is out of stock for one item size (UnitId).
    /// </summary>
    public class OutOfStockItemData
    {
        public int Id { get; set; }
        public int UnitId { get; set; }
    }
}
