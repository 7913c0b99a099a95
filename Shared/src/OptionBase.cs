/*
 * Abstract base for one selectable option within a group, passing the option's ItemOptionData
 * through read-only properties and tracking stock, disabled and loaded state with change
 * notification for binding. Subclasses supply quantity, pricing, clearing and loading behaviour
 * through the abstract members. When the group reports a new size or stock list, SetAvailability
 * marks the option and, if it became unusable, clears it and fires the validate and
 * configurator-changed callbacks in that order. The static Create factory picks the concrete
 * subclass from the interface type string and the group's maximum, while CreateNone builds a
 * synthetic "None" single-choice option.
 */
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Shared
{
    public abstract class OptionBase : BindableBase
    {
        #region Fields

        /// <summary>
        /// Source record that every pass-through property reads from; it is never reassigned after
        /// construction.
        /// </summary>
        private readonly ItemOptionData _data;
        /// <summary>
        /// Callbacks fired by SetAvailability when the option becomes unusable; OptionGroup passes
        /// its UpdateGroupStatus as the validate callback.
        /// </summary>
        private readonly Action _validateGroup;
        private readonly Action _onConfiguratorChanged;

        private bool _outOfStock;
        private bool _isDisabled;
        private bool _isLoaded;

        #endregion

        #region Properties

        public int ItemId => _data.ItemId;

        public int ChildId => _data.ChildId;

        public int StructureId => _data.StructureId;

        public string Name => _data.Name;

        public string InterfaceType => _data.InterfaceType;

        public bool IsShortCut => _data.IsShortCut;

        public double DefaultQuantity => _data.DefaultQuantity;

        public List<SizeDetailData> Sizes => _data.Sizes;

        public List<AttributeData> AttributeGroups => _data.AttributeGroups;

        public LightOption LightOption => _data.LightOption;

        public string NumberOfLightOptions => _data.NumberOfLightOptions;

        /// <summary>
        /// True with at least one attribute group, or with a non-empty NumberOfLightOptions string
        /// even when AttributeGroups is null.
        /// </summary>
        public bool HasAttributes => (AttributeGroups != null && AttributeGroups.Count > 0) || !string.IsNullOrEmpty(NumberOfLightOptions);

        /// <summary>
        /// ChildId of the owning group as passed by Create; the synthetic None option gets -1.
        /// </summary>
        public int ParentChildId { get; }

        public List<SavedAttribute> AttributesConfigured { get; protected set; }

        public List<decimal> DeductionsApplied { get; set; }

        public bool IsPriceDeducted { get; set; }

        public decimal PriceDeducted { get; set; }

        public bool IsNoneOption { get; }

        public decimal AddonPrice { get; set; }

        public decimal TotalAddonPrice { get; set; }

        public double DiscountableQuantity { get; set; }

        public bool Upsell { get; protected set; }

        public bool OutOfStock
        {
            get => _outOfStock;
            set => SetProperty(ref _outOfStock, value);
        }

        public bool IsDisabled
        {
            get => _isDisabled;
            private set => SetProperty(ref _isDisabled, value);
        }

        public bool IsLoaded
        {
            get => _isLoaded;
            set => SetProperty(ref _isLoaded, value);
        }

        #endregion

        #region Constructors

        public OptionBase(ItemOptionData data, Action validateGroup, Action onConfiguratorChanged, int parentChildId, bool isNoneOption)
        {
            _data = data;
            _validateGroup = validateGroup;
            _onConfiguratorChanged = onConfiguratorChanged;
            ParentChildId = parentChildId;
            IsNoneOption = isNoneOption;

            // Starts empty so a new option never has a null deduction list, though the public
            // setter can still replace it.
            DeductionsApplied = new List<decimal>();
        }

        #endregion

        #region Abstract Methods

        public abstract double GetQuantity();

        public abstract double GetWholeQuantity();

        public abstract void ClearSelection();

        /// <summary>
        /// Implementations return this option's price at the given size and report through
        /// usedFreeOptions how much of the freeOptions allowance they consumed.
        /// </summary>
        public abstract decimal GetAddonPrice(int sizeId, double freeOptions, out double usedFreeOptions);

        public abstract void UpdateAttributes(AttributesConfigureResult configureResult);

        public abstract void LoadSavedOption(SavedOption savedOption);

        public abstract void LoadOrderOption(OrderItemOptionData opt);

        public abstract void SelectOptionByUpsell(double quantity);

        public abstract bool IsUsed { get; }

        public abstract bool InvalidOption { get; }

        #endregion

        #region Public Methods

        public void SetAvailability(int sizeId, List<OutOfStockItemData> outOfStockItems)
        {
            // Out of stock only when one entry matches both this item id and the selected size as
            // its unit; the list must not be null, since Any runs on it directly.
            OutOfStock = outOfStockItems.Any(x => x.Id == ItemId && x.UnitId == sizeId);

            // A sizeId of -1 or a null Sizes list skips the check; otherwise the option is
            // disabled when none of its sizes has that unit, e.g. sizes for units 1 and 2 with
            // sizeId 3.
            IsDisabled = sizeId != -1 && Sizes != null && !Sizes.Any(x => x.UnitOfMeasureId == sizeId);

            // Clearing and notifying happen only on the unusable path; an option that becomes
            // available again stays cleared and fires no callbacks.
            if (OutOfStock || IsDisabled)
            {
                ClearSelection();
                _validateGroup();
                _onConfiguratorChanged();
            }
        }

        public decimal GetAddonPriceValue(int sizeId)
        {
            // Sizes may be null, in which case the null-conditional yields null; that case and a
            // size id with no matching entry both fall back to zero.
            var size = _data.Sizes?.FirstOrDefault(x => x.UnitOfMeasureId == sizeId);

            if (size != null)
            {
                return size.AddPrice;
            }

            return decimal.Zero;
        }

        #endregion

        #region Static Methods

        public static OptionBase Create(ItemOptionData option, ItemOptionData group, Action validateGroup, Action onConfiguratorChanged, Action<OptionBase> updateGroupQuantitySelection, Action<OptionBase> onSelectOption)
        {
            // Interface type strings are matched exactly; any other value returns null, which the
            // caller receives unchanged.
            switch (option.InterfaceType)
            {
                case "OptionSelector":
                    return new UniqueSelectionOption(option, validateGroup, onConfiguratorChanged, onSelectOption, group.ChildId);

                case "QuantitySelector":
                    return new QuantityOption(option, validateGroup, onConfiguratorChanged, updateGroupQuantitySelection, group.ChildId);

                case "Option":
                case "OptionShortcut":
                    // A group maximum of exactly 1 yields a single-choice option; any other
                    // maximum, including 0, yields a multi-choice one.
                    if (group.Maximum == 1)
                    {
                        return new UniqueSelectionOption(option, validateGroup, onConfiguratorChanged, onSelectOption, group.ChildId);
                    }
                    else
                    {
                        return new MultiSelectionOption(option, validateGroup, onConfiguratorChanged, onSelectOption, group.ChildId);
                    }

                case "SplitQuantitySelector":
                    // Only split quantity options also receive the option's pricing scheme.
                    return new SplitQuantityOption(option, validateGroup, onConfiguratorChanged, updateGroupQuantitySelection, option.PricingSchemeEnum, group.ChildId);

                default:
                    return null;
            }
        }

        public static OptionBase CreateNone(ItemOptionData option, Action validateGroup, Action updateConfiguratorPrice, Action<OptionBase> onSelectOption)
        {
            // The None option is built from fresh data that carries only Name, InterfaceType and
            // the group's IsRecommended. It gets parent child id -1 and the none flag, and
            // updateConfiguratorPrice fills the configurator-changed slot.
            return new UniqueSelectionOption(CreateNoneOption(option.IsRecommended), validateGroup, updateConfiguratorPrice, onSelectOption, -1, true);
        }

        private static ItemOptionData CreateNoneOption(bool? isRecommended)
        {
            return new ItemOptionData
            {
                Name = "None",
                InterfaceType = "OptionSelector",
                IsRecommended = isRecommended
            };
        }

        #endregion
    }
}
