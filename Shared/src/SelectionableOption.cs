/*
 * Models an item option that is simply on or off. Its quantity is 1 or 0, and pricing compares
 * that state with whether the option is included by default. A tap goes through
 * SelectOptionCommand to the onSelectOption callback rather than toggling IsSelected itself. An
 * upsell selects the option directly and then calls the validate and price-update callbacks.
 * Loading a saved or ordered option marks it selected and restores its attributes.
 */
using Prism.Mvvm;
using System;
using System.Linq;
using System.Windows.Input;

namespace Shared
{
    public class SelectionableOption : OptionBase
    {
        private bool _isSelected;

        /// <summary>
        /// Callbacks from the owner, also handed to the base class; kept here for upsell selection
        /// and tap handling.
        /// </summary>
        private readonly Action _validateGroup;

        private readonly Action _updateConfiguratorPrice;

        private readonly Action<OptionBase> _onSelectOption;

        public SelectionableOption(ItemOptionData data,
                                                    Action validateGroup,
                                                    Action updateConfiguratorPrice,
                                                    Action<OptionBase> onSelectOption,
                                                    int parentChildId,
                                                    bool isNoneOption) : base(data, validateGroup, updateConfiguratorPrice, parentChildId, isNoneOption)
        {
            _validateGroup = validateGroup;
            _updateConfiguratorPrice = updateConfiguratorPrice;
            _onSelectOption = onSelectOption;

            // Starts selected only when in stock and either included by default or flagged as
            // recommended. An out-of-stock default starts unselected.
            _isSelected = !data.OutOfStock && (DefaultQuantity > 0 || (data.IsRecommended.HasValue && data.IsRecommended.Value));

            IsLoaded = true;

            SelectOptionCommand = new XCommand(OnSelectOption);
        }

        public ICommand SelectOptionCommand { get; }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // IsUsed mirrors IsSelected, so its change is raised as well for bindings.
                _ = SetProperty(ref _isSelected, value);
                RaisePropertyChanged(nameof(IsUsed));
            }
        }

        public override double GetQuantity()
        {
            return IsSelected ? 1 : 0;
        }

        public override double GetWholeQuantity()
        {
            return GetQuantity();
        }

        public override void ClearSelection()
        {
            IsSelected = false;
        }

        public override bool IsUsed => IsSelected;

        public override bool InvalidOption => false;

        /// <summary>
        /// The quantity argument is ignored because this option is only on or off. It marks the
        /// option as an upsell, then revalidates the group and refreshes the price.
        /// </summary>
        public override void SelectOptionByUpsell(double quantity)
        {
            IsSelected = true;
            Upsell = true;
            _validateGroup();
            _updateConfiguratorPrice();
        }

        /// <summary>
        /// Prices the difference from the default. A deselected default option returns minus its
        /// RemovePrice for the size. A selected non-default option uses one free option when any
        /// remain (price 0), otherwise it returns AddPrice. Example: freeOptions 2 and selected
        /// non-default gives 0 with usedFreeOptions 1. With no matching size the result is 0.
        /// </summary>
        public override decimal GetAddonPrice(int sizeId, double freeOptions, out double usedFreeOptions)
        {
            decimal result = 0;
            usedFreeOptions = 0;
            if (DefaultQuantity > 0)
            {
                if (!IsSelected)
                {
                    var size = Sizes.FirstOrDefault(x => x.UnitOfMeasureId == sizeId);

                    if (size != null) { result = -size.RemovePrice; }
                }
            }
            else
            {
                if (IsSelected)
                {
                    if (freeOptions > 0)
                    {
                        usedFreeOptions = 1;
                    }
                    else
                    {
                        var size = Sizes.FirstOrDefault(x => x.UnitOfMeasureId == sizeId);
                        if (size != null) { result = size.AddPrice; }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Any saved record selects the option; only its attributes are copied.
        /// </summary>
        public override void LoadSavedOption(SavedOption savedOption)
        {
            IsSelected = true;
            AttributesConfigured = savedOption.Attributes;
            IsLoaded = true;
        }

        public override void LoadOrderOption(OrderItemOptionData opt)
        {
            IsSelected = true;
            IsLoaded = true;
            // Builds each SavedAttribute from the order attribute's Id and Name only.
            AttributesConfigured = opt.Attributes.Select(x => new SavedAttribute(x.Id, new AttributeItem() { Id = x.Id, Name = x.Name })).ToList();
        }

        public override void UpdateAttributes(AttributesConfigureResult configureResult)
        {
            AttributesConfigured = configureResult.Attributes;
        }

        private void OnSelectOption()
        {
            // Out-of-stock options ignore taps, so the callback never receives them.
            if (OutOfStock) { return; }

            _onSelectOption(this);
        }
    }
}
