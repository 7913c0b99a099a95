/*
 * Option chosen by amount, changed through add and subtract commands, with 0.5 "light" and 0.25
 * "extra light" steps below one when the item data allows them. Each change reports to the group
 * through the validate and configurator-changed callbacks. Adding or upselling first calls the
 * group's quantity callback, so groups limited to one option can clear the others. Pricing charges
 * the add price for whole units above the default quantity after consuming any free allowance, and
 * credits the remove price for units below it. Saved selections, order data and attribute results
 * can restore amount, light level and attributes.
 */
using System;
using System.Linq;
using System.Windows.Input;

namespace Shared
{
    public class QuantityOption : OptionBase
    {
        #region Fields

        /// <summary>
        /// Copies of the data and callbacks the base keeps private.
        /// </summary>
        private readonly Action _onConfiguratorChanged;
        private readonly ItemOptionData _data;
        private readonly Action _validateGroup;
        private readonly Action<OptionBase> _updateGroupQuantitySelection;

        private double _amount;
        private LightOption _selectedLightOption;

        #endregion

        #region Properties

        public ICommand AddAmountCommand { get; }

        public ICommand SubAmountCommand { get; }

        public double MaximumQuantity => _data.Maximum;

        public double MinimumQuantity => _data.Minimum;

        public double Amount
        {
            get => _amount;
            set
            {
                SetProperty(ref _amount, value);
                // IsUsed is derived from Amount, so its change is raised alongside.
                RaisePropertyChanged(nameof(IsUsed));
            }
        }

        public LightOption SelectedLightOption
        {
            get => _selectedLightOption;
            set
            {
                SetProperty(ref _selectedLightOption, value);
                RaisePropertyChanged(nameof(LightOptionText));
                RaisePropertyChanged(nameof(IsLightOption));
            }
        }

        /// <summary>
        /// True for Light, ExtraLight or any other non-Normal level.
        /// </summary>
        public bool IsLightOption => SelectedLightOption != LightOption.Normal;

        public string LightOptionText => GetLightOptionName(SelectedLightOption);

        /// <summary>
        /// Checked against the raw amount, so an unused option with a positive minimum counts as
        /// invalid, e.g. Minimum 1 and Amount 0.
        /// </summary>
        public override bool InvalidOption => Amount < MinimumQuantity || Amount > MaximumQuantity;

        public override bool IsUsed => Amount > 0;

        #endregion

        #region Constructors

        public QuantityOption(ItemOptionData data, Action validateGroup, Action onConfiguratorChanged, Action<OptionBase> updateGroupQuantitySelection, int parentChildId, bool isNoneOption = false)
            : base(data, validateGroup, onConfiguratorChanged, parentChildId, isNoneOption)
        {
            _data = data;
            _validateGroup = validateGroup;
            _updateGroupQuantitySelection = updateGroupQuantitySelection;
            _onConfiguratorChanged = onConfiguratorChanged;

            // Out-of-stock data starts at 0. Otherwise a positive default quantity wins, then 1
            // for an explicitly recommended option, else 0; e.g. default 0 with IsRecommended true
            // gives 1.
            Amount = data.OutOfStock ? 0 : DefaultQuantity > 0 ? DefaultQuantity : (data.IsRecommended == true) ? 1 : 0;
            IsLoaded = Amount > 0;

            AddAmountCommand = new XCommand(OnAddAmount);
            SubAmountCommand = new XCommand(OnSubAmount);
        }

        #endregion

        #region Public Methods

        public override double GetQuantity()
        {
            return Amount;
        }

        public override void ClearSelection()
        {
            Amount = 0;
            Upsell = false;
        }

        public override double GetWholeQuantity()
        {
            // Any light level with a positive amount counts as one whole unit, e.g. 0.5 or 0.25
            // return 1, so group totals and pricing treat it as a full portion.
            if (SelectedLightOption != LightOption.Normal && Amount > 0)
            {
                return 1;
            }

            return Amount;
        }

        public override void SelectOptionByUpsell(double quantity)
        {
            // The amount is set before the group callback, so single-option groups keep this
            // option while clearing the others. Upsell is reset by ClearSelection and by
            // subtracting down to 0.
            Amount = quantity;
            Upsell = true;

            _updateGroupQuantitySelection(this);
            _validateGroup();
            _onConfiguratorChanged();
        }

        public override decimal GetAddonPrice(int sizeId, double freeOptions, out double usedFreeOptions)
        {
            var quantity = GetWholeQuantity();
            var totalPrice = decimal.Zero;
            usedFreeOptions = 0;

            // Priced from the whole quantity against DefaultQuantity. E.g. default 1, whole
            // quantity 4, freeOptions 2 and AddPrice 0.50 give 3 extra units, 2 of them free and 1
            // charged, so the total is 0.50 and usedFreeOptions is 2.
            if (quantity > DefaultQuantity)
            {
                // Sizes is read without a null check, so it must be set whenever the quantity
                // differs from the default; a size id with no match prices at zero.
                var size = Sizes.FirstOrDefault(x => x.UnitOfMeasureId == sizeId);

                if (size != null)
                {
                    var additionalQuantity = quantity - DefaultQuantity;

                    if (freeOptions > 0)
                    {
                        usedFreeOptions = Math.Min(additionalQuantity, freeOptions);
                        additionalQuantity -= usedFreeOptions;
                    }

                    totalPrice = (decimal)additionalQuantity * size.AddPrice;
                }
            }
            else if (quantity < DefaultQuantity)
            {
                var size = Sizes.FirstOrDefault(x => x.UnitOfMeasureId == sizeId);

                if (size != null)
                {
                    // Removals are credited as a negative amount and never use free options, e.g.
                    // default 2, quantity 0 and RemovePrice 0.25 give -0.50.
                    totalPrice = -((decimal)(DefaultQuantity - quantity) * size.RemovePrice);
                }
            }

            return totalPrice;
        }

        public override void LoadSavedOption(SavedOption savedOption)
        {
            Amount = savedOption.Quantity;
            SelectedLightOption = savedOption.LightOption;
            AttributesConfigured = savedOption.Attributes;
            Upsell = savedOption.Upsell;

            // Loading can only set IsLoaded, never clear it.
            if (Amount > 0)
            {
                IsLoaded = true;
            }
        }

        public override void LoadOrderOption(OrderItemOptionData opt)
        {
            Amount = opt.Quantity;
            // The light level is derived from the order quantity rather than read as a separate
            // value.
            SelectedLightOption = LightOptionHelper.GetLightOption(opt.Quantity);
            // Each order attribute becomes a SavedAttribute whose id and selected item id are both
            // the attribute's Id; only Id and Name are carried over.
            AttributesConfigured = opt.Attributes.Select(x => new SavedAttribute(x.Id, new AttributeItem() { Id = x.Id, Name = x.Name })).ToList();

            if (Amount > 0)
            {
                IsLoaded = true;
            }
        }

        #endregion

        #region Protected Methods

        protected virtual void OnAddAmount()
        {
            // IsLoaded and the group clearing run even when the amount is already at the maximum
            // and nothing else changes.
            IsLoaded = true;

            _updateGroupQuantitySelection(this);

            if (Amount < MaximumQuantity)
            {
                // From 0 or a light amount, the first add jumps to exactly 1 at the Normal level,
                // e.g. 0.5 becomes 1, not 1.5.
                if (Amount < 1)
                {
                    SelectedLightOption = LightOption.Normal;
                    Amount = 1;
                }
                else
                {
                    Amount++;
                }

                _validateGroup();
                _onConfiguratorChanged();
            }
        }

        protected virtual void OnSubAmount()
        {
            // At or below the minimum nothing changes, but the callbacks below still fire.
            if (Amount > MinimumQuantity)
            {
                if (Amount > 1)
                {
                    Amount--;
                }
                else if (Amount == 1)
                {
                    // Below 1 the amount steps through the light levels the item allows: with
                    // ExtraLight it goes 1, 0.5, 0.25, 0; with Light it goes 1, 0.5, 0; otherwise
                    // straight from 1 to 0.
                    if (_data.LightOption == LightOption.ExtraLight || _data.LightOption == LightOption.Light)
                    {
                        SelectedLightOption = LightOption.Light;
                        Amount = 0.5;
                    }
                    else
                    {
                        SelectedLightOption = LightOption.Normal;
                        Amount = 0;
                        Upsell = false;
                    }
                }
                else if (SelectedLightOption == LightOption.Light)
                {
                    if (_data.LightOption == LightOption.ExtraLight)
                    {
                        SelectedLightOption = LightOption.ExtraLight;
                        Amount = 0.25;
                    }
                    else
                    {
                        SelectedLightOption = LightOption.Normal;
                        Amount = 0;
                        Upsell = false;
                    }
                }
                else
                {
                    // Extra light or any other fractional state drops to 0.
                    SelectedLightOption = LightOption.Normal;
                    Amount = 0;
                    Upsell = false;
                }
            }

            _validateGroup();
            _onConfiguratorChanged();
        }

        protected string GetLightOptionName(LightOption lightOption)
        {
            switch (lightOption)
            {
                case LightOption.Normal:
                    return "Normal";

                case LightOption.Light:
                    return "Light";

                case LightOption.ExtraLight:
                    return "Extra Light";

                // Unknown levels give empty text.
                default:
                    return string.Empty;
            }
        }

        public override void UpdateAttributes(AttributesConfigureResult configureResult)
        {
            AttributesConfigured = configureResult.Attributes;

            // Attributes are always replaced, but the amount and callbacks change only when the
            // chosen light level differs. A Normal level resets the amount to at least 1, e.g.
            // Minimum 2 gives 2.
            if (configureResult.SelectedLightOption != SelectedLightOption)
            {
                Amount = configureResult.SelectedLightOption == LightOption.ExtraLight ? 0.25 : (configureResult.SelectedLightOption == LightOption.Light ? 0.5 : Math.Max(MinimumQuantity, 1));
                SelectedLightOption = configureResult.SelectedLightOption;

                _validateGroup();
                _onConfiguratorChanged();
            }
        }

        #endregion
    }
}
