/*
 * Models one line of a point-of-sale cart and derives its display text and money figures from
 * totals that callers store on it. GetItemPrice, UnitPrice and TotalWithSideOptions divide or sum
 * the stored TotalPriceNoTaxes and TotalPrice rather than recomputing them from options. Summary
 * turns Options into a readable line with optional left-half and right-half sections.
 * GetFreeAddons prices the most valuable add-ons by having GetOptionOrderedAndSplited cut options
 * into half portions. Duplicate copies a line under a new Guid with fresh SubItemsGuid, and
 * SetTaxes filters a menu tax list by TaxCodeId, so TaxCodeId must be set first.
 */
using Newtonsoft.Json;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Shared
{
    /// <summary>
    /// Pairs a tax name with its amount; both stay settable after construction.
    /// </summary>
    public class TaxDetail
    {
        public TaxDetail(string name, decimal amount)
        {
            Name = name;
            Amount = amount;
        }

        public string Name { get; set; }
        public decimal Amount { get; set; }
    }

    /// <summary>
    /// Derives from Prism's BindableBase, so the field-backed properties (DiscountsApplied, Placed,
    /// IsSelected, Note) raise PropertyChanged through SetProperty, which notifies only when the
    /// value actually changes; the auto-properties raise no notifications.
    /// </summary>
    public class CartItem : BindableBase
    {
        bool _placed;
        private bool _isSelected;
        private string _note;
        private List<AppliedDiscount> _discountsApplied;

        /// <summary>
        /// Passing default(Guid), as the parameterless call does, generates a fresh identity, while
        /// any other Guid is kept as given. Every list except SubItemsGuid starts empty rather than
        /// null; SubItemsGuid stays null until SetSubItemsGuid runs.
        /// </summary>
        public CartItem(Guid guid = default(Guid))
        {
            Guid = guid == default(Guid) ? Guid.NewGuid() : guid;
            Options = new List<SavedOption>();
            ShortcutItems = new List<CartItem>();
            DiscountsApplied = new List<AppliedDiscount>();
            DiscountItems = new List<DiscountItemData>();
            Taxes = new List<TaxData>();
        }

        public Guid Guid { get; }
        public int ItemId { get; set; }

        public int ShortcutId { get; set; }

        public string Name { get; set; }

        public int CategoryId { get; set; }

        public int Quantity { get; set; }

        public int SizeId { get; set; }

        public int PricingRuleId { get; set; }

        public decimal Price { get; set; }

        public List<SavedOption> Options { get; set; }

        public List<CartItem> ShortcutItems { get; set; }

        public List<DiscountItemData> DiscountItems { get; set; }

        public decimal TotalPriceNoTaxes { get; set; }

        public decimal TotalPrice { get; set; }

        public List<Guid> SubItemsGuid { get; set; }

        public string SpecialInstructions { get; set; }

        public int TaxCodeId { get; set; }

        public List<TaxData> Taxes { get; set; }

        public decimal TaxesInPrice { get; set; }

        public string SizeName { get; set; }

        public int StructureId { get; set; }

        public bool IsDiscountable { get; set; }

        /// <summary>
        /// A nonzero ShortcutId marks the line as a shortcut item, which changes how GetItemPrice
        /// prices it.
        /// </summary>
        public bool IsShortcutItem { get => ShortcutId != 0; }

        /// <summary>
        /// Per-unit share of TotalPrice: TotalPrice 12 at Quantity 3 gives 4. A Quantity of 0 makes
        /// the decimal division throw DivideByZeroException.
        /// </summary>
        public decimal UnitPrice => TotalPrice / Quantity;

        public DateTime UpdatedTime { get; set; }

        public decimal PriceOverwritten { get; set; }

        public bool IsPriceOverwritten { get; set; }

        public int LineId { get; set; }

        public UpsellSource UpsellSource { get; set; }

        public List<AppliedDiscount> DiscountsApplied
        {
            get => _discountsApplied;
            set => SetProperty(ref _discountsApplied, value);
        }

        public bool Placed
        {
            get { return _placed; }
            set { SetProperty(ref _placed, value); }
        }

        /// <summary>
        /// Selection is UI state only and is left out of JSON.
        /// </summary>
        [JsonIgnore]
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        /// <summary>
        /// Not serialized either, so it does not survive a JSON round trip.
        /// </summary>
        [JsonIgnore]
        public decimal DiscountAmount { get; set; }

        public string Note
        {
            get => _note;
            set => SetProperty(ref _note, value);
        }

        /// <summary>
        /// Adds each shortcut item's full no-tax total to this line's own TotalPriceNoTaxes;
        /// GetItemPrice(true, true, …) divides by Quantity and multiplies back. Example: own 10.00
        /// plus shortcut items of 2.00 and 1.50 gives 13.50.
        /// </summary>
        public decimal TotalWithSideOptions
        {
            get
            {
                decimal total = TotalPriceNoTaxes;

                foreach (CartItem cart in ShortcutItems)
                {
                    total += cart.GetItemPrice(true, true, true);
                }

                return total;
            }
        }

        /// <summary>
        /// Size comes first, then plain options separated by commas, then a new-line "Left Half"
        /// and "Right Half" section, each only when some option landed there. Options flagged
        /// IsShortCut or named exactly "None" are skipped. Example: SizeName Large, item Quantity 2
        /// and one option Cheese with Quantity 2 and AddOnPrice 1.50 yield "Large, 2x Cheese
        /// $3.00".
        /// </summary>
        public string Summary
        {
            get
            {
                string lines = string.Empty;

                if (!string.IsNullOrEmpty(SizeName))
                {
                    lines = lines + SizeName + ", ";
                }

                if (Options != null && Options.Count > 0)
                {
                    string leftLines = Environment.NewLine + "• Left Half: ";
                    string rightLines = Environment.NewLine + "• Right Half: ";

                    bool existChildLeft = false;
                    bool existChildRight = false;

                    foreach (var option in Options)
                    {
                        if (!option.IsShortCut && string.Compare(option.Name, "None") != 0)
                        {
                            // An advanced half-and-half option can appear on both sides at once,
                            // each side with its own quantity, whereas a split option goes to one
                            // side only.
                            if (option.IsAdvanceHalfAndHalfEnabled)
                            {
                                if (option.LeftQuantity > 0)
                                {
                                    existChildLeft = true;
                                    var quantity = GetQuantityText(option.LeftQuantity);
                                    var addOn = GetAddonPriceText(option.AddOnPrice, Quantity);

                                    leftLines = leftLines + quantity + option.Name + addOn + ", ";
                                }

                                if (option.RightQuantity > 0)
                                {
                                    existChildRight = true;
                                    var quantity = GetQuantityText(option.RightQuantity);
                                    var addOn = GetAddonPriceText(option.AddOnPrice, Quantity);

                                    rightLines = rightLines + quantity + option.Name + addOn + ", ";
                                }
                            }
                            else if (option.IsSplited)
                            {
                                // A split option's Quantity is doubled for wording: 0.5 becomes 1
                                // and prints no prefix, and 0.25 becomes 0.5 and prints "Light ".
                                var quantity = GetQuantityText(option.Quantity * 2);
                                var addOn = GetAddonPriceText(option.AddOnPrice, Quantity);

                                // Any SplitOption other than Left is written to the right half.
                                if (option.SplitOption == SplitOption.Left)
                                {
                                    existChildLeft = true;
                                    leftLines = leftLines + quantity + option.Name + addOn + ", ";
                                }
                                else
                                {
                                    existChildRight = true;
                                    rightLines = rightLines + quantity + option.Name + addOn + ", ";
                                }
                            }
                            else
                            {
                                var quantity = GetQuantityText(option.Quantity);
                                var addOn = GetAddonPriceText(option.AddOnPrice, Quantity);

                                lines = lines + quantity + option.Name + addOn + ", ";
                            }
                        }
                    }

                    // Drops the trailing ", " left by the last entry; the length check leaves a
                    // string with nothing appended untouched.
                    if (lines.Length > 2)
                    {
                        lines = lines.Substring(0, lines.Length - 2);
                    }

                    // Once a side's flag is set, its text always ends in ", ", so this trim needs
                    // no length check.
                    if (existChildLeft)
                    {
                        leftLines = leftLines.Substring(0, leftLines.Length - 2);
                        lines += leftLines;
                    }

                    if (existChildRight)
                    {
                        rightLines = rightLines.Substring(0, rightLines.Length - 2);
                        lines += rightLines;
                    }
                }

                return lines;
            }
        }

        /// <summary>
        /// With includeAddOnPrice, the result is TotalPriceNoTaxes divided by Quantity. Without it,
        /// a regular item returns Price and a shortcut item returns 0. includeQuantity multiplies
        /// the result by Quantity. Example: TotalPriceNoTaxes 12, Quantity 3 and Price 3.50 give 4
        /// or 12 with add-ons, and 3.50 or 10.50 without them.
        /// </summary>
        public decimal GetItemPrice(bool includeAddOnPrice = false, bool includeQuantity = false, bool isLinkedItem = false)
        {
            decimal calculatedPrice;

            if (IsShortcutItem)
            {
                calculatedPrice = includeAddOnPrice ? (TotalPriceNoTaxes / Quantity) : 0;
            }
            else
            {
                calculatedPrice = includeAddOnPrice ? TotalPriceNoTaxes / Quantity : Price;
            }

            if (!includeQuantity) return calculatedPrice;

            return calculatedPrice * Quantity;
        }

        /// <summary>
        /// Only options with a positive AddOnPrice take part. Each is cut into halves that carry
        /// its deductions, the halves are ranked by net value, and the top countFreeAddons * 2 are
        /// summed and rounded to cents away from zero. Example: one option with TotalAddOnPrice 3
        /// and DiscountableQuantity 1 yields two halves of 1.50, so countFreeAddons 1 gives 3.00.
        /// Null or empty Options give 0.
        /// </summary>
        public decimal GetFreeAddons(int countFreeAddons)
        {
            if (Options != null && Options.Count > 0)
            {
                // The halves are re-sorted later and LINQ ordering is stable, so this per-unit
                // sort only decides the order among halves of equal net value.
                var ordered = Options.Where(x => x.AddOnPrice > 0).OrderByDescending(x => x.TotalAddOnPrice / (decimal)x.DiscountableQuantity).ToList();

                return Math.Round(GetOptionOrderedAndSplited(ordered).Take(countFreeAddons * 2).Sum(x => (x.Value - x.Deduction)), 2, MidpointRounding.AwayFromZero);
            }

            return 0;
        }

        /// <summary>
        /// Cuts each option into quantity / 0.5 half portions, with the loop rounding up, and gives
        /// each half half the per-unit price. Example: Quantity 1.5 at a 6.00 total gives three
        /// halves of 2.00. Deductions are then dealt out round-robin, so deductions of 0.5, 0.2 and
        /// 0.1 on two halves leave the first with 0.6 and the second with 0.2.
        /// </summary>
        private List<PartialOption> GetOptionOrderedAndSplited(List<SavedOption> options)
        {
            List<PartialOption> partials = new List<PartialOption>();

            foreach (var option in options)
            {
                List<PartialOption> splitedOptions = new List<PartialOption>();

                // Assumes DiscountableQuantity is positive; at zero the decimal division throws
                // DivideByZeroException.
                var quantity = option.DiscountableQuantity;
                var optionValue = option.TotalAddOnPrice / (decimal)quantity;
                var times = quantity / 0.5;

                for (int i = 0; i < times; i++)
                {
                    splitedOptions.Add(new PartialOption { Name = option.Name, Value = optionValue / 2 });
                }

                int indexDeduction = 0;
                foreach (var deduction in option.Deductions)
                {
                    splitedOptions[indexDeduction].Deduction += deduction;

                    indexDeduction = indexDeduction < (splitedOptions.Count - 1) ? indexDeduction + 1 : 0;
                }

                partials.AddRange(splitedOptions);
            }

            // Sorting by Value minus Deduction lets Take in GetFreeAddons pick the halves worth
            // the most after deductions.
            partials = partials.OrderByDescending(x => x.Value - x.Deduction).ToList();

            return partials;
        }

        /// <summary>
        /// Keeps only the menu taxes whose TaxCodeId matches this item's. A null list leaves the
        /// current Taxes untouched, and a list with no match leaves Taxes empty.
        /// </summary>
        public void SetTaxes(List<TaxData> menuTaxes)
        {
            if (menuTaxes != null)
            {
                Taxes = menuTaxes.Where(x => x.TaxCodeId == TaxCodeId).ToList();
            }
        }

        /// <summary>
        /// Replaces any earlier list with one new Guid per unit of Quantity: Quantity 3 gives three
        /// Guids, and zero or a negative value gives an empty list.
        /// </summary>
        public void SetSubItemsGuid()
        {
            var result = new List<Guid>();
            for (int i = 0; i < Quantity; i++)
            {
                result.Add(Guid.NewGuid());
            }
            SubItemsGuid = result;
        }

        /// <summary>
        /// The unit price must be read before Quantity changes, because GetItemPrice(true) divides
        /// by the current Quantity. Example: TotalPriceNoTaxes 10 at Quantity 2 gives a unit of 5,
        /// and overriding to 3 sets TotalPriceNoTaxes to 15.
        /// </summary>
        public void OverrideItemQuantity(int quantity)
        {
            var unitPrice = GetItemPrice(true);
            Quantity = quantity;
            TotalPriceNoTaxes = quantity * unitPrice;
            UpdatedTime = DateTime.Now;
        }

        /// <summary>
        /// Stores the override beside Price rather than replacing it, so Price, TotalPriceNoTaxes
        /// and TotalPrice keep their values; IsPriceOverwritten is what marks the override.
        /// </summary>
        public void OverrideItemPrice(decimal price)
        {
            PriceOverwritten = price;
            IsPriceOverwritten = true;
            UpdatedTime = DateTime.Now;
        }

        /// <summary>
        /// Copies the line under a new Guid, with UpdatedTime set to now and fresh SubItemsGuid
        /// sized to Quantity. Options, ShortcutItems and Taxes are assigned by reference, so the
        /// copy shares those lists with the source. DiscountsApplied, DiscountItems,
        /// SpecialInstructions, UpsellSource, Placed and IsSelected are not copied and keep their
        /// constructor or default values.
        /// </summary>
        public CartItem Duplicate()
        {
            var newItem = new CartItem();
            newItem.ItemId = ItemId;
            newItem.ShortcutId = ShortcutId;
            newItem.Name = Name;
            newItem.CategoryId = CategoryId;
            newItem.Quantity = Quantity;
            newItem.SizeId = SizeId;
            newItem.PricingRuleId = PricingRuleId;
            newItem.Price = Price;
            newItem.Options = Options;
            newItem.ShortcutItems = ShortcutItems;
            newItem.TotalPriceNoTaxes = TotalPriceNoTaxes;
            newItem.TotalPrice = TotalPrice;
            newItem.TaxCodeId = TaxCodeId;
            newItem.Taxes = Taxes;
            newItem.TaxesInPrice = TaxesInPrice;
            newItem.SizeName = SizeName;
            newItem.StructureId = StructureId;
            newItem.PriceOverwritten = PriceOverwritten;
            newItem.Note = Note;
            newItem.IsPriceOverwritten = IsPriceOverwritten;
            newItem.PriceOverwritten = PriceOverwritten;
            newItem.UpdatedTime = DateTime.Now;
            newItem.LineId = LineId;

            newItem.IsDiscountable = IsDiscountable;

            newItem.SetSubItemsGuid();

            return newItem;
        }

        /// <summary>
        /// Matches exact values: 0.25 and 0.5 get word labels, 1 gets no prefix, and anything else
        /// prints as "{n}x ", so 2 gives "2x " and 1.5 gives "1.5x ".
        /// </summary>
        private string GetQuantityText(double quantity)
        {
            switch (quantity)
            {
                case 0.25:
                    return "Extra Light ";
                case 0.5:
                    return "Light ";
                case 1:
                    return string.Empty;
                default:
                    return string.Format("{0}x ", quantity);
            }
        }

        /// <summary>
        /// Multiplies the add-on price by the item quantity and prints it with a leading space and
        /// two decimals, so 1.25 at quantity 3 gives " $3.75". Zero or negative prices give an
        /// empty string.
        /// </summary>
        private string GetAddonPriceText(decimal addonPrice, int quantity)
        {
            if (addonPrice > 0)
                return string.Format(" ${0:F2}", (addonPrice * quantity));

            return string.Empty;
        }
    }

    /// <summary>
    /// One half portion of an add-on option built by GetOptionOrderedAndSplited. Value is half the
    /// option's per-unit price, and Deduction collects the deductions dealt to this half.
    /// </summary>
    public class PartialOption
    {
        public string Name { get; set; }
        public decimal Value { get; set; }
        public decimal Deduction { get; set; }
    }
}
