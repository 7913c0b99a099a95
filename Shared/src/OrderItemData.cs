using System;
using System.Collections.Generic;

namespace Shared
{
    /// <summary>
    /// An order line as sent and read back; Price is the unit price with add-ons.
    /// </summary>
    public class OrderItemData
    {
        public int Id { get; set; }
        public int ItemId { get; set; }
        public int CategoryId { get; set; }
        public int SizeId { get; set; }
        public int PricingRuleId { get; set; }
        public Guid ItemGuid { get; set; }
        public string Name { get; set; }
        public string SpecialInstructions { get; set; }
        public decimal Price { get; set; }
        public double Quantity { get; set; }
        public UpsellSource UpsellSource { get; set; }
        public bool CanRecall { get; set; }
        public List<OrderItemOptionData> Options { get; set; }
    }

    /// <summary>
    /// An option of an order line. A one-sided option is doubled on its side, so Quantity is the
    /// average of LeftQuantity and RightQuantity.
    /// </summary>
    public class OrderItemOptionData
    {
        public int Id { get; set; }
        public int ItemId { get; set; }
        public int ParentId { get; set; }
        public int ParentItemId { get; set; }
        public int ParentLinkedItemId { get; set; }
        public int? ParentShortcutItemId { get; set; }
        public int SizeId { get; set; }
        public int StructureId { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
        public double Quantity { get; set; }
        public double LeftQuantity { get; set; }
        public double RightQuantity { get; set; }
        public bool IsLinked { get; set; }
        public bool IsShortcut { get; set; }
        public bool Upsell { get; set; }
        public List<AttributeData> Attributes { get; set; }
    }
}
