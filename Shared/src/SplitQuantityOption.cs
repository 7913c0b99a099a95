/*
 * Extends a quantity option so it can cover the whole item, one half, or each half with its own
 * quantity (advanced half-and-half). Quantity and add-on price are derived from Amount, the split
 * choice and the left and right quantities, and a single half counts as half the amount. The add
 * and half-step commands call the group-selection callback first, step through the light levels
 * 0.25 and 0.5 and then whole numbers, and finish by validating the group and raising
 * configurator-changed. Saved options and order lines are loaded back into the same state.
 */
using System;
using System.Linq;
using System.Windows.Input;

namespace Shared
{
    public class SplitQuantityOption : QuantityOption
    {
        private SplitOption _selectedSplitOption;

        /// <summary>
        /// Per-side quantities, used only in half-and-half mode; IsUsed, GetQuantity and
        /// GetWholeQuantity read them only when that mode is on.
        /// </summary>
        private double _leftQuantity;

        private double _rightQuantity;

        private bool _isAdvanceHalfAndHalfEnabled;

        /// <summary>
        /// Kept for its size list, which supplies AddPrice and RemovePrice in GetAddonPrice.
        /// </summary>
        private ItemOptionData _data;

        /// <summary>
        /// Decides whether extra quantity on a single half is charged double.
        /// </summary>
        private readonly PricingSchemeEnum _pricingScheme;

        /// <summary>
        /// These callbacks also go to the base; the half-step commands and the overrides here call
        /// them directly.
        /// </summary>
        private readonly Action _validateGroup;

        private readonly Action _onConfiguratorChanged;

        private readonly Action<OptionBase> _updateGroupQuantitySelection;

        public SplitQuantityOption(ItemOptionData data,
                                                     Action validateGroup,
                                                     Action onConfiguratorChanged,
                                                     Action<OptionBase> updateGroupQuantitySelection,
                                                     PricingSchemeEnum pricingScheme,
                                                     int parentChildId,
                                                     bool isNoneOption = false) : base(data, validateGroup, onConfiguratorChanged, updateGroupQuantitySelection, parentChildId, isNoneOption)
        {
            _data = data;
            _validateGroup = validateGroup;
            _onConfiguratorChanged = onConfiguratorChanged;
            _updateGroupQuantitySelection = updateGroupQuantitySelection;
            _pricingScheme = pricingScheme;

            // An option that already has an amount after base construction starts as Whole.
            // Otherwise the split stays at the default Empty.
            if (Amount > 0)
            {
                _selectedSplitOption = SplitOption.Whole;
            }

            // Half commands expect a bool side parameter and the split command a SplitOption; the
            // handlers ignore other parameter types.
            AddHalfQuantityCommand = new XCommand(OnAddHalfQuantity);
            SubHalfQuantityCommand = new XCommand(OnSubHalfQuantity);
            SelectSplitOptionCommand = new XCommand(OnSelectSplitOption);
        }

        public ICommand AddHalfQuantityCommand { get; }

        public ICommand SubHalfQuantityCommand { get; }

        public ICommand SelectSplitOptionCommand { get; }

        /// <summary>
        /// The per-side light levels are plain properties and raise no change notification, unlike
        /// the other state here.
        /// </summary>
        public LightOption LeftLightOption { get; set; }

        public LightOption RightLightOption { get; set; }

        public SplitOption SelectedSplitOption { get => _selectedSplitOption; set => SetProperty(ref _selectedSplitOption, value); }

        public double LeftQuantity
        {
            get => _leftQuantity;
            set
            {
                // IsUsed depends on the side quantities in half-and-half mode, so its change is
                // raised with each one.
                SetProperty(ref _leftQuantity, value);
                RaisePropertyChanged(nameof(IsUsed));
            }
        }

        public double RightQuantity
        {
            get => _rightQuantity;
            set
            {
                SetProperty(ref _rightQuantity, value);
                RaisePropertyChanged(nameof(IsUsed));
            }
        }

        public bool IsAdvanceHalfAndHalfEnabled { get => _isAdvanceHalfAndHalfEnabled; set => SetProperty(ref _isAdvanceHalfAndHalfEnabled, value); }

        /// <summary>
        /// Compares GetQuantity, not Amount, against the limits, so a half or the half-and-half
        /// average is checked. Amount 4 on the Left half checks 2.
        /// </summary>
        public override bool InvalidOption => GetQuantity() < MinimumQuantity || GetQuantity() > MaximumQuantity;

        /// <summary>
        /// In half-and-half mode Amount is ignored (enabling that mode sets it to 0), so either
        /// side being non-zero makes the option used.
        /// </summary>
        public override bool IsUsed => IsAdvanceHalfAndHalfEnabled
                                                        ? LeftQuantity != 0 || RightQuantity != 0
                                                        : Amount > 0;

        /// <summary>
        /// Half-and-half is tracked separately by IsAdvanceHalfAndHalfEnabled, so an Advanced or
        /// Whole choice is not split here.
        /// </summary>
        public bool IsSplited => SelectedSplitOption == SplitOption.Left || SelectedSplitOption == SplitOption.Right;

        /// <summary>
        /// Charges only the change from DefaultQuantity. Quantity above it, less any free options,
        /// costs the size's AddPrice per unit; quantity below it refunds RemovePrice per unit. It
        /// uses GetWholeQuantity, so a light side in half-and-half mode counts as a full unit.
        /// Example: default 1, whole quantity 3, one free option and AddPrice 0.50 give extra 2,
        /// one free, 1 × 0.50 = 0.50.
        /// </summary>
        public override decimal GetAddonPrice(int sizeId, double freeOptions, out double usedFreeOptions)
        {
            var qty = GetWholeQuantity();
            decimal result = 0;
            usedFreeOptions = 0;
            if (qty > DefaultQuantity)
            {
                var size = _data.Sizes.FirstOrDefault(x => x.UnitOfMeasureId == sizeId);
                if (size != null)
                {
                    var extraQty = qty - DefaultQuantity;
                    if (freeOptions > 0)
                    {
                        // Free options can cover part of the extra, including fractions;
                        // usedFreeOptions tells the caller how many were consumed.
                        usedFreeOptions = Math.Min(extraQty, freeOptions);
                        extraQty -= usedFreeOptions;
                    }
                    // Under the more-expensive scheme a single half is charged as a whole. A half
                    // at whole quantity 1 over default 0 is charged 2 × AddPrice. The doubling
                    // happens after free options are taken off.
                    if (IsSplited && _pricingScheme == PricingSchemeEnum.UseMoreExpensiveOptionOrSide)
                    {
                        extraQty = extraQty * 2;
                    }
                    result = (decimal)extraQty * size.AddPrice;
                }
            }
            else if (qty < DefaultQuantity)
            {
                var size = _data.Sizes.FirstOrDefault(x => x.UnitOfMeasureId == sizeId);
                if (size != null)
                {

                    // Free options are not involved in removals. Example: default 2, quantity 1.5
                    // and RemovePrice 0.40 give -0.20.
                    result = -(decimal)(DefaultQuantity - qty) * size.RemovePrice;
                }
            }
            return result;
        }

        /// <summary>
        /// In half-and-half mode the two sides are averaged, so left 2 and right 0 count as 1.
        /// Otherwise the base quantity is halved for a single half.
        /// </summary>
        public override double GetQuantity()
        {
            if (IsAdvanceHalfAndHalfEnabled)
            {
                return (LeftQuantity + RightQuantity) / 2;
            }

            var quantity = base.GetQuantity();

            if (IsSplited)
            {
                quantity /= 2;
            }

            return quantity;
        }

        /// <summary>
        /// Like GetQuantity, except that a side not at Normal light counts as 1.0, so a light side
        /// is priced as a full unit. Left Light (0.5) and right 2 give (1 + 2) / 2 = 1.5.
        /// </summary>
        public override double GetWholeQuantity()
        {
            if (IsAdvanceHalfAndHalfEnabled)
            {
                var leftQ = LeftLightOption == LightOption.Normal ? LeftQuantity : 1.0;
                var rightQ = RightLightOption == LightOption.Normal ? RightQuantity : 1.0;

                return (leftQ + rightQ) / 2;
            }

            var quantity = base.GetWholeQuantity();

            if (IsSplited)
            {
                quantity /= 2;
            }

            return quantity;
        }

        /// <summary>
        /// Runs the base load first, then overwrites the state. Amount is doubled from Quantity for
        /// split options to undo GetQuantity's halving, so saved 1 on the Left half restores Amount
        /// 2.
        /// </summary>
        public override void LoadSavedOption(SavedOption savedOption)
        {
            base.LoadSavedOption(savedOption);
            IsAdvanceHalfAndHalfEnabled = savedOption.IsAdvanceHalfAndHalfEnabled;
            Amount = savedOption.IsSplited ? savedOption.Quantity * 2 : savedOption.Quantity;
            SelectedSplitOption = savedOption.SplitOption;
            LeftQuantity = savedOption.LeftQuantity;
            RightQuantity = savedOption.RightQuantity;

            LeftLightOption = savedOption.LeftLightOption;
            RightLightOption = savedOption.RightLightOption;

            // IsLoaded is set here only when an amount was restored. A half-and-half option with
            // Amount 0 keeps whatever the base set.
            if (Amount > 0)
            {
                IsLoaded = true;
            }
        }

        /// <summary>
        /// Infers the mode from the order line's side quantities. Zero left means the right half
        /// only, zero right the left half only, unequal non-zero sides half-and-half, and equal
        /// sides whole. When both sides are 0 the first branch wins, giving a Right half with
        /// Amount 0. Light levels come from LightOptionHelper for each quantity.
        /// </summary>
        public override void LoadOrderOption(OrderItemOptionData opt)
        {
            base.LoadOrderOption(opt);

            if (opt.LeftQuantity == 0)
            {
                SelectedSplitOption = SplitOption.Right;
                Amount = opt.RightQuantity;
                SelectedLightOption = LightOptionHelper.GetLightOption(opt.RightQuantity);
            }
            else if (opt.RightQuantity == 0)
            {
                SelectedSplitOption = SplitOption.Left;
                Amount = opt.LeftQuantity;
                SelectedLightOption = LightOptionHelper.GetLightOption(opt.LeftQuantity);
            }
            else if (opt.LeftQuantity != opt.RightQuantity)
            {
                IsAdvanceHalfAndHalfEnabled = true;
                LeftQuantity = opt.LeftQuantity;
                RightQuantity = opt.RightQuantity;
                LeftLightOption = LightOptionHelper.GetLightOption(opt.LeftQuantity);
                RightLightOption = LightOptionHelper.GetLightOption(opt.RightQuantity);
            }
            else
            {
                SelectedSplitOption = SplitOption.Whole;
                Amount = opt.Quantity;
                SelectedLightOption = LightOptionHelper.GetLightOption(opt.Quantity);
            }
        }

        /// <summary>
        /// When the amount falls to zero, the split and light choice return to Whole and Normal, so
        /// the next add starts from that state.
        /// </summary>
        protected override void OnSubAmount()
        {
            base.OnSubAmount();
            if (Amount == 0)
            {
                SelectedSplitOption = SplitOption.Whole;
                SelectedLightOption = LightOption.Normal;
            }
        }

        /// <summary>
        /// Steps the whole amount up: 0 goes to 1 at Normal, an ExtraLight fraction to 0.5 Light,
        /// any other fraction to 1 Normal, and 1 or more by one. IsLoaded and the group callback
        /// run first even at MaximumQuantity. At the maximum nothing else changes and validation is
        /// skipped.
        /// </summary>
        protected override void OnAddAmount()
        {
            IsLoaded = true;

            _updateGroupQuantitySelection(this);
            if (Amount < MaximumQuantity)
            {
                if (Amount == 0)
                {
                    Amount = 1;
                    SelectedLightOption = LightOption.Normal;
                    SelectedSplitOption = SplitOption.Whole;
                }
                else if (Amount < 1)
                {
                    if (SelectedLightOption == LightOption.ExtraLight)
                    {
                        Amount = 0.5;
                        SelectedLightOption = LightOption.Light;
                    }
                    else
                    {
                        Amount = 1;
                        SelectedLightOption = LightOption.Normal;
                    }
                }
                else
                {
                    Amount++;
                }
                _validateGroup();
                _onConfiguratorChanged();
            }
        }

        /// <summary>
        /// Applies a configurator result. Turning half-and-half on sets both sides and clears
        /// Amount. Turning it off resets the side light levels and sets Amount from the chosen
        /// level: ExtraLight 0.25, Light 0.5, otherwise at least 1. With no toggle, a changed light
        /// level in whole mode resets Amount the same way, and an unchanged one keeps it.
        /// </summary>
        public override void UpdateAttributes(AttributesConfigureResult configureResult)
        {
            AttributesConfigured = configureResult.Attributes;

            if (IsAdvanceHalfAndHalfEnabled != configureResult.IsAdvanceHalfAndHalfEnabled)
            {
                IsAdvanceHalfAndHalfEnabled = configureResult.IsAdvanceHalfAndHalfEnabled;

                if (IsAdvanceHalfAndHalfEnabled)
                {
                    // With MinimumQuantity 0 both sides become 1; with MinimumQuantity 2 both
                    // become 2.
                    LeftQuantity = RightQuantity = Math.Max(MinimumQuantity, 1);
                    Amount = 0;
                }
                else
                {
                    RightLightOption = LeftLightOption = LightOption.Normal;

                    Amount = configureResult.SelectedLightOption == LightOption.ExtraLight ? 0.25
                                : configureResult.SelectedLightOption == LightOption.Light ? 0.5
                                : Math.Max(MinimumQuantity, 1);
                }
            }
            else if (!IsAdvanceHalfAndHalfEnabled && configureResult.SelectedLightOption != SelectedLightOption)
            {
                Amount = configureResult.SelectedLightOption == LightOption.ExtraLight ? 0.25
                            : configureResult.SelectedLightOption == LightOption.Light ? 0.5
                            : Math.Max(MinimumQuantity, 1);
            }

            // Assigned only after the comparison above, which needs the old level to detect a
            // change.
            SelectedLightOption = configureResult.SelectedLightOption;

            _validateGroup();
            _onConfiguratorChanged();
        }

        /// <summary>
        /// param picks the side: true for left, false for right. Anything that is not a bool only
        /// triggers the group callback. Each side steps like OnAddAmount: an ExtraLight fraction
        /// goes to 0.5 Light, any other fraction or zero to 1 Normal, and 1 or more by one. At
        /// MaximumQuantity the side is unchanged, but validation and notification still run.
        /// </summary>
        private void OnAddHalfQuantity(object param)
        {
            _updateGroupQuantitySelection(this);
            if (param is bool)
            {
                var isLeft = (bool)param;
                if (isLeft)
                {
                    if (LeftQuantity < MaximumQuantity)
                    {
                        if (LeftQuantity < 1)
                        {
                            if (LeftLightOption == LightOption.ExtraLight)
                            {
                                LeftQuantity = 0.5;
                                LeftLightOption = LightOption.Light;
                            }
                            else
                            {
                                LeftQuantity = 1;
                                LeftLightOption = LightOption.Normal;
                            }
                        }
                        else
                        {
                            LeftQuantity++;
                        }
                    }
                }
                else
                {
                    if (RightQuantity < MaximumQuantity)
                    {
                        if (RightQuantity < 1)
                        {
                            if (RightLightOption == LightOption.ExtraLight)
                            {
                                RightQuantity = 0.5;
                                RightLightOption = LightOption.Light;
                            }
                            else
                            {
                                RightQuantity = 1;
                                RightLightOption = LightOption.Normal;
                            }
                        }
                        else
                        {
                            RightQuantity++;
                        }
                    }
                }

                _validateGroup();
                _onConfiguratorChanged();
            }
        }

        /// <summary>
        /// Steps one side down, only while it is above MinimumQuantity. Above 1 it drops by one. At
        /// 1 it goes to 0.5 Light when the inherited LightOption is Light or ExtraLight, else to 0.
        /// At a fraction, a Light side drops to 0.25 ExtraLight only when LightOption is
        /// ExtraLight; every other case goes to 0 Normal. Non-bool parameters change nothing but
        /// the group callback.
        /// </summary>
        private void OnSubHalfQuantity(object param)
        {
            _updateGroupQuantitySelection(this);
            if (param is bool)
            {
                var isLeft = (bool)param;
                if (isLeft)
                {
                    if (LeftQuantity > MinimumQuantity)
                    {
                        if (LeftQuantity > 1)
                        {
                            LeftQuantity--;
                        }
                        else if (LeftQuantity == 1)
                        {
                            if (LightOption == LightOption.ExtraLight || LightOption == LightOption.Light)
                            {
                                LeftLightOption = LightOption.Light;
                                LeftQuantity = 0.5;
                            }
                            else
                            {
                                LeftLightOption = LightOption.Normal;
                                LeftQuantity = 0;
                            }
                        }
                        else
                        {
                            if (LeftLightOption == LightOption.Light)
                            {
                                if (LightOption == LightOption.ExtraLight)
                                {
                                    LeftLightOption = LightOption.ExtraLight;
                                    LeftQuantity = 0.25;
                                }
                                else
                                {
                                    LeftLightOption = LightOption.Normal;
                                    LeftQuantity = 0;
                                }
                            }
                            else
                            {
                                LeftLightOption = LightOption.Normal;
                                LeftQuantity = 0;
                            }
                        }
                    }
                }
                else
                {
                    if (RightQuantity > MinimumQuantity)
                    {
                        if (RightQuantity > 1)
                        {
                            RightQuantity--;
                        }
                        else if (RightQuantity == 1)
                        {
                            if (LightOption == LightOption.ExtraLight || LightOption == LightOption.Light)
                            {
                                RightLightOption = LightOption.Light;
                                RightQuantity = 0.5;
                            }
                            else
                            {
                                RightLightOption = LightOption.Normal;
                                RightQuantity = 0;
                            }


                        }
                        else
                        {
                            if (RightLightOption == LightOption.Light)
                            {
                                if (LightOption == LightOption.ExtraLight)
                                {
                                    RightLightOption = LightOption.ExtraLight;
                                    RightQuantity = 0.25;
                                }
                                else
                                {
                                    RightLightOption = LightOption.Normal;
                                    RightQuantity = 0;
                                }
                            }
                            else
                            {
                                RightLightOption = LightOption.Normal;
                                RightQuantity = 0;
                            }
                        }
                    }
                }

                // Once both sides reach zero, the option leaves half-and-half mode and becomes an
                // unused Whole option with Amount 0 at Normal light.
                if (RightQuantity == 0 && LeftQuantity == 0)
                {
                    ResetOption();
                }

                _validateGroup();
                _onConfiguratorChanged();
            }
        }

        private void ResetOption()
        {
            IsAdvanceHalfAndHalfEnabled = false;
            SelectedSplitOption = SplitOption.Whole;
            Amount = 0;
            SelectedLightOption = LightOption.Normal;
        }

        /// <summary>
        /// Ignores non-SplitOption parameters and re-selecting the current choice, so validation
        /// and notification run only on a real change. Unlike the step commands, it does not call
        /// the group-selection callback.
        /// </summary>
        private void OnSelectSplitOption(object param)
        {
            if (param is SplitOption)
            {
                var splitOption = (SplitOption)param;
                if (SelectedSplitOption != splitOption)
                {
                    SelectedSplitOption = splitOption;
                    _validateGroup();
                    _onConfiguratorChanged();
                }
            }
        }
    }
}
