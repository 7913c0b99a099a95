/*
 * Stores a chosen item option in serializable form so it can be restored later. It keeps the whole
 * and per-half quantities, light levels, attributes, prices, identifiers, and flags such as
 * linked, shortcut and upsell. SplitQuantityOption reads it back, doubling Quantity into Amount
 * when the option is split.
 */
using System.Collections.Generic;

namespace Shared
{
    public class SavedOption
    {
        /// <summary>
        /// Deductions starts as an empty list so callers can add to it without a null check.
        /// Attributes gets no such default and may be null.
        /// </summary>
        public SavedOption()
        {
            Deductions = new List<decimal>();
        }

        public int ItemId { get; set; }

        public string Name { get; set; }

        public int ParentItemId { get; set; }

        public double DefaultQuantity { get; set; }

        public double Quantity { get; set; }

        public double LeftQuantity { get; set; }

        public double RightQuantity { get; set; }

        public decimal AddOnPrice { get; set; }

        public decimal TotalAddOnPrice { get; set; }

        public List<SavedAttribute> Attributes { get; set; }

        public SplitOption SplitOption { get; set; }

        public bool IsLinked { get; set; }

        public bool IsShortCut { get; set; }

        /// <summary>
        /// True for Light or ExtraLight. Only the whole-option LightOption is checked, not the
        /// per-half levels.
        /// </summary>
        public bool IsLightOption => LightOption != LightOption.Normal;

        public int ParentChildId { get; set; }

        public int StructureId { get; set; }

        public int ChildId { get; set; }

        /// <summary>
        /// True only for Left or Right; Empty, Whole and Advanced count as not split.
        /// </summary>
        public bool IsSplited => SplitOption == SplitOption.Left || SplitOption == SplitOption.Right;

        public bool? IsRecommended { get; set; }

        public bool IsAdvanceHalfAndHalfEnabled { get; set; }

        public LightOption LeftLightOption { get; set; }

        public LightOption RightLightOption { get; set; }

        public LightOption LightOption { get; set; }

        public List<decimal> Deductions { get; set; }

        public int SizeId { get; set; }

        public bool Upsell { get; set; }

        public double DiscountableQuantity { get; set; }
    }
}
