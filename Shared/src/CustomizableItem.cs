/*
 * Models one menu item while it is being configured for the cart, keeping its option groups,
 * sizes, quantity, validation messages and running prices in bindable properties for a view. The
 * constructor builds groups from the nested option tree, then sizes filtered by stock and deal
 * rules, then checks group availability for the chosen size, and last calls InitItem, which allows
 * pricing to run. Each OptionGroup calls back into OnConfiguratorChanged and ValidateParentGroup,
 * and these refresh linked items, the configurator price and then the subtotal, because the
 * subtotal reads ConfiguratorPrice. When a previous cart item is passed in, the item works in
 * shortcut mode: sizes are matched by unit-of-measure ID instead of size ID, and the base price
 * comes from the previous item's add-on. Saved cart lines and pre-orders are replayed into the
 * same state, and CompareConfigurator rebuilds a saved line against current item data to reprice
 * it.
 */
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace Shared
{
    public class CustomizableItem : BindableBase
    {
        /// <summary>
        /// Dictionary key for the parent-wide free-option balance in GetGroupPrice, set apart from
        /// the per-group balances that are keyed by ChildId.
        /// </summary>
        private const int _parentKey = -1;
        private readonly ItemData _item;
        private readonly DiscountData _deal;
        private readonly int _sectionIndex;
        /// <summary>
        /// Kept after construction so that CheckGroupsAvailability can recheck option stock
        /// whenever the size changes.
        /// </summary>
        private readonly List<OutOfStockItemData> _outOfStockItems;
        private ObservableCollection<OptionGroup> _groups;
        private ObservableCollection<Size> _sizes;
        private Size _selectedSize;
        private int _amount;
        private decimal _subtotal;
        /// <summary>
        /// Stays false until InitItem has run, so the price updates fired by setters during
        /// construction return early.
        /// </summary>
        private bool _itemCreated;
        private string _nextInvalidGroup;
        private bool _hasInvalidGroup;
        public int _indexInvalidGroup;
        private LinkedItem _nextShortcutItem;
        /// <summary>
        /// Linked items from the previous cart line, minus this item. UpdateShortcutItems appends
        /// them after this item's own linked options.
        /// </summary>
        private List<LinkedItem> _previousShortcutItems;

        /// <summary>
        /// The order of steps matters: PreviousConfigurator has to be set before CreateSizes reads
        /// IsShortcut, Groups has to exist before CreateGroups adds to it, and sizes have to be
        /// chosen before CheckGroupsAvailability, which does nothing while SelectedSize is null.
        /// </summary>
        public CustomizableItem(ItemData item, List<OutOfStockItemData> outOfStockItems, CartItem previousConfigurator = null, List<LinkedItem> previousShortcutItems = null, DiscountData deal = null, int sectionIndex = 0)
        {
            _deal = deal;
            _sectionIndex = sectionIndex;
            _item = item;
            _outOfStockItems = outOfStockItems;
            PreviousConfigurator = previousConfigurator;
            // The default quantity of one is replaced by the previous line's quantity in shortcut
            // mode.
            Amount = 1;

            Groups = new ObservableCollection<OptionGroup>();

            if (previousConfigurator != null)
            {
                Amount = previousConfigurator.Quantity;
                // RemoveAll changes the caller's list in place, so the caller also loses the
                // entries that match this item's ItemId.
                previousShortcutItems?.RemoveAll(x => x.ItemId == item.ItemId);
                _previousShortcutItems = previousShortcutItems;
            }

            CreateGroups(item.Options);
            CreateSizes(item.Sizes, outOfStockItems);
            CheckGroupsAvailability();
            // InitItem has to come last, because it turns on pricing and reads the groups and the
            // selected size that the calls above set up.
            InitItem();

            AddAmountCommand = new XCommand(OnAddAmount);
            SubAmountCommand = new XCommand(OnSubAmount);
            // A size tapped in the view also recomputes the configurator price. The internal
            // replay paths pass false and price once at the end.
            SizeSelectCommand = new XCommand(
                (param) =>
                    {
                        OnSelectSize(
                            param,
                            true);
                    });
            ShowInvalidGroupCommand = new XCommand(
                () =>
                    {
                        OnShowInvalidGroup();
                    });
        }

        #region Commands

        public ICommand AddAmountCommand { get; }

        public ICommand SubAmountCommand { get; }

        public ICommand SizeSelectCommand { get; }

        public ICommand ShowInvalidGroupCommand { get; }

        #endregion

        #region Properties

        public int Id
        {
            get
            {
                return _item.Id;
            }
        }

        public string Name
        {
            get
            {
                return _item.Name;
            }
        }

        public string CalorieText
        {
            get
            {
                return _item.CalorieText;
            }
        }

        public string ImageUrl
        {
            get
            {
                return _item.ImageUrl;
            }
        }

        public string Description
        {
            get
            {
                return _item.Description;
            }
        }

        public int CategoryId
        {
            get
            {
                return _item.CategoryId;
            }
        }

        public int TaxCodeId
        {
            get
            {
                return _item.TaxCodeId;
            }
        }

        public int ShortcutId
        {
            get
            {
                return _item.ItemId;
            }
        }

        public bool IsDeal
        {
            get
            {
                return _deal != null;
            }
        }

        public bool HasAmount
        {
            get
            {
                // The amount stepper is offered only for a fresh item. In shortcut mode the
                // quantity comes from the previous line.
                return PreviousConfigurator == null;
            }
        }

        public bool HasSizes
        {
            get
            {
                // A size picker is shown only when there are at least two sizes to choose from and
                // the item is not in shortcut mode.
                return Sizes != null && Sizes.Count > 1 && ShowSizes;
            }
        }

        public bool ShowSizes
        {
            get
            {
                return PreviousConfigurator == null;
            }
        }

        public bool InvalidSizeSelection
        {
            get
            {
                return SelectedSize == null;
            }
        }

        public bool IsShortcut
        {
            get
            {
                return PreviousConfigurator != null;
            }
        }

        public decimal ConfiguratorPrice { get; private set; }

        public CartItem PreviousConfigurator { get; }

        /// <summary>
        /// Linked items still to be customised, rebuilt by UpdateShortcutItems each time the
        /// configuration changes.
        /// </summary>
        public List<LinkedItem> CurrentShortcutItems { get; private set; }

        public bool HasShortcutItem
        {
            get
            {
                // True only while there is a linked item left that is not completed.
                return NextShortcutItem != null && !NextShortcutItem.Completed;
            }
        }

        public ObservableCollection<OptionGroup> Groups
        {
            get
            {
                return _groups;
            }
            set
            {
                SetProperty(ref _groups, value);
            }
        }

        public ObservableCollection<Size> Sizes
        {
            get
            {
                return _sizes;
            }
            set
            {
                SetProperty(ref _sizes, value);
            }
        }

        public Size SelectedSize
        {
            get
            {
                return _selectedSize;
            }
            set
            {
                // Any change of size revalidates, because a missing size blocks the configurator
                // before any group rule is looked at.
                SetProperty(ref _selectedSize, value);
                ValidateConfigurator();
            }
        }

        public int Amount
        {
            get
            {
                return _amount;
            }
            set
            {
                SetProperty(ref _amount, value);
            }
        }

        public decimal Subtotal
        {
            get
            {
                return _subtotal;
            }
            set
            {
                SetProperty(ref _subtotal, value);
            }
        }

        public string NextInvalidGroup
        {
            get
            {
                return _nextInvalidGroup;
            }
            set
            {
                SetProperty(ref _nextInvalidGroup, value);
            }
        }

        public bool HasInvalidGroup
        {
            get
            {
                return _hasInvalidGroup;
            }
            set
            {
                SetProperty(ref _hasInvalidGroup, value);
            }
        }

        public int IndexInvalidGroup
        {
            get
            {
                return _indexInvalidGroup;
            }
            set
            {
                SetProperty(ref _indexInvalidGroup, value);
            }
        }

        public LinkedItem NextShortcutItem
        {
            get
            {
                return _nextShortcutItem;
            }
            set
            {
                SetProperty(ref _nextShortcutItem, value);
                // HasShortcutItem is computed from this value, so the view is told about that
                // change by hand.
                RaisePropertyChanged("HasShortcutItem");
            }
        }

        #endregion

        public void SetGroupVisibility()
        {
            foreach (var group in Groups)
            {
                group.SetDefaultVisibility();
            }
        }

        /// <summary>
        /// Walks the option tree and turns each node that has at least one real option into an
        /// OptionGroup. Nodes with no children are dropped, and nodes whose children are all
        /// containers are walked into.
        /// </summary>
        private void CreateGroups(IEnumerable<ItemOptionData> groups, ItemOptionData parent = null)
        {
            foreach (var group in groups)
            {
                if (group.Options.Count > 0)
                {
                    if (group.Options.Any(x => x.IsOption))
                    {
                        // The group gets two callbacks: one fired on any change to its selection,
                        // which reprices, and one that checks limits shared by sibling subgroups
                        // under the same parent.
                        Groups.Add(new OptionGroup(group, parent, OnConfiguratorChanged, ValidateParentGroup));
                    }
                    else
                    {
                        // parent ?? group keeps the outermost container. For A → B → C, where only
                        // C holds options, C's group gets parent A and not B.
                        CreateGroups(group.Options, parent ?? group);
                    }
                }
            }
        }

        private void CreateSizes(IEnumerable<SizeDetailData> sizes, List<OutOfStockItemData> outOfStockItems)
        {
            // Out-of-stock entries for this item name size units by UnitId. Any size whose Id
            // appears there is disabled.
            var unavailableSizes = outOfStockItems.Where(
                x => x.Id == _item.Id).Select(x => x.UnitId);
            // Only used when the item is part of a deal. These are the size IDs allowed by the
            // section's rules that match this item or its category.
            var rulesSizes = _deal?.Sections[_sectionIndex].Rules.Where(
                x => x.ItemId == _item.Id ||
                x.CategoryId == _item.CategoryId)
                .Select(x => x.SizeId);
            var newSizes = new List<Size>();

            // Sizes are listed cheapest first.
            foreach (var size in sizes.OrderBy(x => x.Price))
            {
                // Example: deal rules allow sizes {3, 5}, so a size with Id 4 is disabled, while
                // any rule with SizeId 0 leaves every size enabled by the rules. A size that is
                // out of stock is disabled either way.
                var isDisabled = unavailableSizes.Any(x => x == size.Id) ||
                    (IsDeal && !rulesSizes.Any(x => x == 0) &&
                        !rulesSizes.Any(x => x == size.Id));

                newSizes.Add(new Size(size, isDisabled));
            }

            Sizes = new ObservableCollection<Size>(newSizes);

            if (IsShortcut)
            {
                // In shortcut mode the previous line's SizeId holds a unit-of-measure ID, so it is
                // matched against UnitOfMeasureId. If nothing matches, the size is left
                // unselected.
                var shortcutUnitId = PreviousConfigurator.SizeId;
                SelectedSize = Sizes.FirstOrDefault(x => x.UnitOfMeasureId == shortcutUnitId);
            }
            else
            {
                // When exactly one size is enabled, it is preselected so the user is not asked to
                // choose.
                if (Sizes.Count(x => !x.IsDisabled) == 1)
                {
                    Sizes.FirstOrDefault(x => !x.IsDisabled).IsSelected = true;
                }

                // Otherwise only a size already flagged as selected in the data and still enabled
                // is taken. If there is none, SelectedSize stays null and validation asks for a
                // size.
                SelectedSize = Sizes.FirstOrDefault(x => x.IsSelected && !x.IsDisabled);
            }

            // Sizes was replaced as a whole, so the properties computed from it are raised by
            // hand.
            RaisePropertyChanged("HasSizes");
            RaisePropertyChanged("InvalidSizeSelection");
        }

        private void UpdateShortcutItems()
        {
            // Each used option flagged as a shortcut becomes a linked item that is not yet
            // completed and is labelled "Customize" plus the option name.
            var options = Groups.SelectMany(x => x.AllOptions);
            var items = options.Where(x => x.IsShortCut && x.IsUsed)
                .Select(x => new LinkedItem("Customize " + x.Name, x.ItemId, x.StructureId, false)).ToList();

            if (_previousShortcutItems != null)
            {
                // Linked items carried over from the previous line come after this item's own, so
                // this item's are offered first.
                items.AddRange(_previousShortcutItems);
            }

            CurrentShortcutItems = items;

            NextShortcutItem = items.FirstOrDefault(x => !x.Completed);
            // ValidateConfigurator is called here too, so the invalid-group text stays current
            // after every configuration change.
            ValidateConfigurator();
        }

        private void OnAddAmount()
        {
            // The quantity is kept between 1 and 99. Presses past either limit do nothing and skip
            // repricing.
            if (Amount < 99)
            {
                Amount++;
                UpdateItemPrice();
            }
        }

        private void OnSubAmount()
        {
            if (Amount > 1)
            {
                Amount--;
                UpdateItemPrice();
            }
        }

        private void OnSelectSize(object param, bool updateConfiguratorPrice = false)
        {
            // Parameters that are not a Size, and sizes that are disabled, are ignored and leave
            // the current selection as it is.
            if (param is Size size)
            {
                if (size.IsDisabled)
                {
                    return;
                }

                // Only one size carries IsSelected at a time. The old one is cleared before the
                // new one is flagged.
                if (SelectedSize != null)
                {
                    SelectedSize.IsSelected = false;
                }

                size.IsSelected = true;
                SelectedSize = size;

                // Which options are available depends on the size, so groups are rechecked before
                // any price is computed.
                CheckGroupsAvailability();

                if (updateConfiguratorPrice)
                {
                    UpdateConfiguratorPrice();
                }

                UpdateItemPrice();
            }
        }

        /// <summary>
        /// Points the view at the first problem to scroll to. -2 stands for the size picker, and
        /// other values are indexes into Groups. When nothing is invalid, the index keeps its last
        /// value.
        /// </summary>
        public void OnShowInvalidGroup()
        {
            if (InvalidSizeSelection)
            {
                IndexInvalidGroup = -2;
                return;
            }

            // A group with a single invalid option comes before groups that break their own or
            // their parent's quantity rules. ValidateConfigurator uses the same order.
            var invalidGroup = Groups.FirstOrDefault(x => x.HasInvalidOption) ??
                Groups.FirstOrDefault(x => x.InvalidParentGroup || x.InvalidGroup);

            if (invalidGroup != null)
            {
                var indexInvalidGroup = Groups.IndexOf(invalidGroup);
                IndexInvalidGroup = indexInvalidGroup;
                invalidGroup.IsExpanded = true;
            }
        }

        private void CheckGroupsAvailability()
        {
            if (SelectedSize != null)
            {
                foreach (var group in Groups)
                {
                    // The size key is the unit-of-measure ID in shortcut mode and the size ID
                    // otherwise, the same split used in pricing.
                    group.CheckOptionsAvailability(
                        IsShortcut ? SelectedSize.UnitOfMeasureId : SelectedSize.Id,
                        _outOfStockItems);
                    group.UpdateInvalidDescription();
                }
            }
        }

        /// <summary>
        /// Checks the limits of a container option across all the subgroups under it, then each
        /// subgroup's own limits, and at the end refreshes the summary message. The parentItemId
        /// has to match a top-level option of the item, because the parent's fields are read
        /// without a null check.
        /// </summary>
        public void ValidateParentGroup(int parentItemId)
        {
            var parent = _item.Options.FirstOrDefault(x => x.ItemId == parentItemId);
            var parentGroups = Groups.Where(x => x.Parent?.ItemId == parentItemId);
            var totalQuantity = parentGroups.Sum(x => x.GetQuantity());
            // Example: parent Minimum 1, Maximum 3, subgroups totalling quantity 4 gives invalid.
            // A total of 0 is invalid too, because it falls below Minimum. A Maximum or
            // MaximumOptions of 0 means no upper limit.
            var groupInvalid = parent.MaximumOptions > 0 &&
                parentGroups.Sum(x => x.GetSelectionQuantity()) > parent.MaximumOptions;
            var invalid = groupInvalid || (parent.Maximum > 0 && totalQuantity > parent.Maximum ||
                totalQuantity < parent.Minimum);

            foreach (var group in parentGroups)
            {
                group.SetParentValidation(invalid);
                if (invalid)
                {
                    // The reduce-quantity message is only written for the too-many case. In other
                    // invalid cases the group's existing description is left as it was.
                    if (totalQuantity > parent.Maximum)
                    {
                        group.InvalidDescription = $"{ parent.Name }: Reduce total quantity to { parent.Maximum } or fewer";
                    }
                }
                else
                {
                    group.UpdateInvalidDescription();
                }

                var quantity = group.GetQuantity();
                var maximumPerSelection = group.MaximumOptions > 0 &&
                    group.GetSelectionQuantity() > group.MaximumOptions;
                // A group below its Minimum is still accepted when it shows a None choice and None
                // is selected. A group showing None with zero quantity counts as invalid through
                // quantityExpected.
                var groupInvalidQuantity = group.Maximum > 0 && quantity > group.Maximum ||
                    quantity < group.Minimum && (!group.ShowNone || !group.IsNoneSelected);
                var quantityExpected = quantity == 0 && group.ShowNone;
                var groupRulesInvalid = groupInvalidQuantity ||
                    maximumPerSelection || quantityExpected;

                group.SetGroupValidation(groupRulesInvalid);
            }

            ValidateConfigurator();
        }

        /// <summary>
        /// Price of the item before options. For a fresh item it is the selected size's price, or
        /// the item default when no size is chosen. In shortcut mode it is the add-on price the
        /// previous line recorded for this item, or zero if that line has none.
        /// </summary>
        public decimal GetBasePrice()
        {
            if (!IsShortcut)
            {
                if (SelectedSize == null)
                {
                    return _item.DefaultPrice;
                }

                return SelectedSize.Price;
            }
            else
            {
                var addon = PreviousConfigurator.Options.FirstOrDefault(x => x.ItemId == _item.ItemId);

                if (addon != null)
                {
                    return addon.AddOnPrice;
                }

                return decimal.Zero;
            }
        }

        /// <summary>
        /// Prices one set of options in the given order and writes each option's AddonPrice,
        /// TotalAddonPrice, DiscountableQuantity and applied deductions as it goes. Free-option
        /// balances in freeOptions are used up, and the dictionary is changed in place. The credits
        /// value is spent against positive add-on prices, and then the price deductions that match
        /// the quantity reached are spread across options that still have quantity left to
        /// discount.
        /// </summary>
        public decimal GetGroupPrice(IEnumerable<OptionBase> options, decimal credits, Dictionary<int, double> freeOptions, List<PriceDeductionData> priceDeductions, double defaultBalance, int sizeId)
        {
            decimal price = default;
            double defaultOptionsQuantity = defaultBalance;
            var discountableOptions = new Dictionary<OptionBase, double>();

            foreach (var opt in options)
            {
                // Free choices open to this option are its own group's balance plus the
                // parent-wide balance under the -1 key, if one is there.
                var freeSum = freeOptions.Where(x => x.Key == opt.ParentChildId || x.Key == _parentKey).Sum(x => x.Value);
                var addonPrice = opt.GetAddonPrice(sizeId, freeSum, out double freeOptionsApplied);
                // An add-on price is never allowed to go below zero here, so free choices or
                // removals cannot credit the group.
                addonPrice = Math.Max(decimal.Zero, addonPrice);
                var freeOptionsUse = freeOptionsApplied;

                if (freeOptionsUse > 0)
                {
                    // Requires an entry keyed by the option's ParentChildId. The group's own
                    // balance is used before the parent-wide one.
                    var optionFreeBalance = freeOptions[opt.ParentChildId];
                    if (optionFreeBalance > 0)
                    {
                        // Example: own balance 2 and 2.5 applied. The own balance drops to 0 and
                        // 0.5 is carried on. If the parent-wide balance is 1, it then drops to
                        // 0.5.
                        if (optionFreeBalance > freeOptionsUse)
                        {
                            freeOptions[opt.ParentChildId] -= freeOptionsUse;
                            freeOptionsUse = 0;
                        }
                        else
                        {
                            freeOptionsUse = freeOptionsUse - optionFreeBalance;
                            freeOptions[opt.ParentChildId] = 0;
                        }
                    }

                    if (freeOptionsUse > 0 && freeOptions.ContainsKey(_parentKey))
                    {
                        var allFreeBalance = freeOptions[_parentKey];
                        if (allFreeBalance > 0)
                        {
                            if (allFreeBalance > freeOptionsUse)
                            {
                                freeOptions[_parentKey] -= freeOptionsUse;
                            }
                            else
                            {
                                freeOptions[_parentKey] = 0;
                            }
                        }
                    }
                }

                double discountCount = 0;

                // Credits pay for whole or partial units at the option's unit add-on value.
                // Example: add-on 3.00, unit value 1.50, credits 4.00 covers 2 units and leaves
                // 1.00. With credits of only 1.00, the add-on falls to 2.00 and 0.67 of a unit
                // counts as discounted.
                if (addonPrice > decimal.Zero)
                {
                    var addonPriceValue = opt.GetAddonPriceValue(sizeId);

                    if (credits > decimal.Zero)
                    {
                        if (credits >= addonPrice)
                        {
                            var optionQuantity = addonPrice / addonPriceValue;
                            credits -= optionQuantity * addonPriceValue;
                            addonPrice = 0;
                            discountCount = (double)optionQuantity;
                        }
                        else
                        {
                            var optionQuantity = credits / addonPriceValue;
                            addonPrice -= credits;
                            credits = 0;
                            discountCount = (double)optionQuantity;
                        }
                    }
                }

                defaultOptionsQuantity += opt.DefaultQuantity;
                // Quantity above the defaults that was not already covered by credits or free
                // choices. Example: whole 3, default 1, free 1 leaves 1 unit open to deductions.
                var discountOptionsUse = opt.GetWholeQuantity() - opt.DefaultQuantity - discountCount - freeOptionsApplied;
                if (discountOptionsUse > 0)
                {
                    discountableOptions.Add(opt, discountOptionsUse);
                }
                opt.DiscountableQuantity = discountOptionsUse;
                opt.AddonPrice = opt.TotalAddonPrice = addonPrice;
                opt.DeductionsApplied.Clear();

                price += addonPrice;
            }

            if (priceDeductions != null && discountableOptions.Count > 0)
            {
                // Deductions are chosen by the child count reached. Example: 1 default plus 2
                // discountable units gives 3, so deductions for 2 or 3 children at this size
                // apply.
                var deductionCountUse = defaultOptionsQuantity + discountableOptions.Sum(x => x.Value);

                var deductions = priceDeductions.Where(
                    x => (x.NumberOfChildren) > defaultOptionsQuantity && (x.NumberOfChildren) <= deductionCountUse && x.SizeId == sizeId);

                var optionsIndex = 0;
                foreach (var deduction in deductions)
                {
                    var optionPair = discountableOptions.ElementAt(optionsIndex);
                    // The option's own price stops at zero, but the group price drops by the full
                    // deduction, so the total can become negative.
                    optionPair.Key.AddonPrice = Math.Max(decimal.Zero, optionPair.Key.AddonPrice - deduction.Deduction);
                    optionPair.Key.DeductionsApplied.Add(deduction.Deduction);
                    // Each deduction uses up half a unit of the option's discountable quantity,
                    // and the option is dropped once nothing is left.
                    discountableOptions[optionPair.Key] -= 0.5;
                    price -= deduction.Deduction;
                    if (discountableOptions[optionPair.Key] <= 0)
                    {
                        discountableOptions.Remove(optionPair.Key);

                        if (discountableOptions.Count == 0)
                        {
                            break;
                        }
                    }

                    // Moves round-robin to the next option and wraps to the first once the end is
                    // passed. With A(1) and B(0.5), the deductions go to A, B (B is then removed),
                    // then A again.
                    optionsIndex = ++optionsIndex >= discountableOptions.Count ? 0 : optionsIndex++;
                }
            }

            return price;
        }

        /// <summary>
        /// Adds up option prices per top-level group, and per set of subgroups that share a parent,
        /// then stores the result in ConfiguratorPrice. It does nothing before construction
        /// finishes or while no size is chosen.
        /// </summary>
        public void UpdateConfiguratorPrice()
        {
            if (!_itemCreated)
            {
                return;
            }

            if (SelectedSize == null)
            {
                return;
            }

            decimal price = default;
            var sizeId = IsShortcut ? SelectedSize.UnitOfMeasureId : SelectedSize.Id;

            foreach (var group in Groups.Where(x => x.Parent == null))
            {
                var allOptions = group.Options.Union(group.MoreOptions)
                    .Where(x => x.IsUsed && !x.IsNoneOption);
                // Defaults are priced first, then the options with the highest unit add-on value,
                // so free choices and credits are used up in that order.
                var orderedOptions = allOptions.OrderByDescending(x => x.DefaultQuantity > 0)
                    .ThenByDescending(x => x.GetAddonPriceValue(sizeId));
                // Credit from defaults that were reduced: the units removed times the size's
                // remove price. Example: default 2, chosen 1, remove price 0.50 gives 0.50. Each
                // option needs a size row for this sizeId, or First throws.
                var defaultBalance = group.Options.Where(x => x.DefaultQuantity > x.GetWholeQuantity()).Sum(x => (decimal)(x.DefaultQuantity - x.GetWholeQuantity()) *
                    x.Sizes.First(y => y.UnitOfMeasureId == sizeId).RemovePrice);
                // Counts only defaults removed entirely. GetGroupPrice adds this to the chosen
                // defaults when it matches deductions by child count.
                var defaultOptionsQuantity = group.Options.Where(x => x.DefaultQuantity > x.GetWholeQuantity() && x.GetWholeQuantity() == 0).Sum(x => (x.DefaultQuantity - x.GetWholeQuantity()));
                var freeOptions = new Dictionary<int, double>() { { group.ChildId, group.FreeOptions } };
                // The removal credit is passed into GetGroupPrice's credits slot, and the
                // removed-default count goes into its defaultBalance slot.
                price += GetGroupPrice(orderedOptions, defaultBalance, freeOptions, group.PriceDeductions, defaultOptionsQuantity, sizeId);
            }

            // Subgroups under the same parent are priced as one set, so the parent-wide free
            // choices and deductions are shared across them.
            foreach (var subgroup in Groups.Where(x => x.Parent != null).GroupBy(x => x.Parent))
            {
                var allOptions = subgroup.SelectMany(x =>
                    x.AllOptions.Where(y => y.IsUsed && !y.IsNoneOption));
                var orderedOptions = allOptions.OrderByDescending(x => x.DefaultQuantity > 0)
                    .ThenByDescending(x => x.GetAddonPriceValue(sizeId));

                decimal defaultBalance = default;
                var defaultOptionsQuantity = 0d;
                // The parent's free balance sits under the -1 key, and each subgroup adds its own
                // balance under its ChildId.
                var freeOptions = new Dictionary<int, double>() { { _parentKey, subgroup.Key.FreeOptions } };
                foreach (var option in subgroup)
                {
                    freeOptions.Add(option.ChildId, option.FreeOptions);
                    defaultBalance += option.AllOptions.Where(x => x.DefaultQuantity > x.GetWholeQuantity()).Sum(x => (decimal)(x.DefaultQuantity - x.GetWholeQuantity()) *
                        x.Sizes.First(y => y.UnitOfMeasureId == sizeId).RemovePrice);
                    defaultOptionsQuantity += option.AllOptions.Where(
                        x => x.DefaultQuantity > x.GetWholeQuantity() && x.GetWholeQuantity() == 0)
                        .Sum(x => x.DefaultQuantity - x.GetWholeQuantity());
                }

                price += GetGroupPrice(orderedOptions, defaultBalance, freeOptions, subgroup.Key.PriceDeductions, defaultOptionsQuantity, sizeId);
            }

            // Unless the item allows deductions from children to lower its price, a negative
            // options total is shown as zero.
            if (!_item.AllowChildDeductions && price < decimal.Zero)
            {
                ConfiguratorPrice = decimal.Zero;
                return;
            }

            // Decimal Math.Round rounds to even by default, so 1.005 becomes 1.00 and 1.015
            // becomes 1.02.
            ConfiguratorPrice = Math.Round(price, 2);
        }

        /// <summary>
        /// Example for a fresh item: size 8.00, configurator 1.50, quantity 2 gives 8.00×2 + 1.50×2
        /// = 19.00. It returns early before InitItem or without a size.
        /// </summary>
        public void UpdateItemPrice()
        {
            if (!_itemCreated)
            {
                return;
            }

            if (SelectedSize == null || InvalidSizeSelection)
            {
                return;
            }

            decimal subtotal = default;

            if (PreviousConfigurator == null)
            {
                subtotal = SelectedSize.Price * Amount;
            }
            else
            {
                // In shortcut mode the subtotal starts from the previous line's total plus its
                // linked items, and this item's options are added on top.
                subtotal = PreviousConfigurator.TotalPrice + PreviousConfigurator.ShortcutItems.Sum(x => x.TotalPrice);
            }

            subtotal += (ConfiguratorPrice * Amount);
            Subtotal = subtotal;
        }

        /// <summary>
        /// Turns every used option that is not None into a SavedOption, using the prices
        /// GetGroupPrice last wrote onto each option. It requires a selected size.
        /// </summary>
        public List<SavedOption> GetConfigurator()
        {
            var options = new List<SavedOption>();

            foreach (var group in Groups)
            {
                foreach (var option in group.Options.Union(group.MoreOptions)
                    .Where(x => x.IsUsed && !x.IsNoneOption).OrderByDescending(x => x.DefaultQuantity > 0)
                    .ThenBy(x => x.GetAddonPriceValue(SelectedSize.Id)))
                {
                    // SizeId is read from the option's size row that matches the selected size, so
                    // an option without a matching row cannot be saved.
                    var savedOption = new SavedOption
                    {
                        Name = option.Name,
                        ItemId = option.ItemId,
                        ParentItemId = group.ItemId,
                        Quantity = option.GetQuantity(),
                        Attributes = option.HasAttributes ? option.AttributesConfigured : new List<SavedAttribute>(),
                        DefaultQuantity = option.DefaultQuantity,
                        AddOnPrice = option.AddonPrice,
                        DiscountableQuantity = option.DiscountableQuantity,
                        TotalAddOnPrice = option.TotalAddonPrice,
                        IsLinked = option.IsShortCut,
                        IsShortCut = option.IsShortCut,
                        ChildId = option.ChildId,
                        ParentChildId = group.ChildId,
                        StructureId = option.StructureId,
                        Deductions = option.DeductionsApplied,
                        SizeId = option.Sizes.FirstOrDefault(x => IsShortcut ? x.UnitOfMeasureId == SelectedSize.UnitOfMeasureId : x.UnitOfMeasureId == SelectedSize.Id).Id,
                        Upsell = option.Upsell
                    };

                    // Light and split settings exist only on those option subclasses, so they are
                    // copied only when the runtime type matches.
                    if (option is QuantityOption quantityOption)
                    {
                        savedOption.LightOption = quantityOption.SelectedLightOption;
                    }

                    if (option is SplitQuantityOption splitOption)
                    {
                        savedOption.SplitOption = splitOption.SelectedSplitOption;
                        savedOption.LeftQuantity = splitOption.LeftQuantity;
                        savedOption.RightQuantity = splitOption.RightQuantity;
                        savedOption.IsAdvanceHalfAndHalfEnabled = splitOption.IsAdvanceHalfAndHalfEnabled;
                        savedOption.LeftLightOption = splitOption.LeftLightOption;
                        savedOption.RightLightOption = splitOption.RightLightOption;
                    }

                    options.Add(savedOption);
                }
            }

            return options;
        }

        public OptionBase GetOption(int childId)
        {
            // Union drops repeated options, and the first match by ChildId in group order wins.
            return Groups.SelectMany(x => x.Options.Union(
                x.MoreOptions)).FirstOrDefault(x => x.ChildId == childId);
        }

        public void ClearConfigurator()
        {
            foreach (var group in Groups)
            {
                group.ClearSelection();
            }
        }

        /// <summary>
        /// Replays a cart line into this item. The line is used directly when its ItemId matches,
        /// or else the linked item with this ShortcutId is used. When neither is found, nothing
        /// changes.
        /// </summary>
        public void PopulateConfigurator(CartItem editingItem)
        {
            var currentItem = editingItem.ItemId == Id ? editingItem :
                editingItem.ShortcutItems.FirstOrDefault(x => x.ItemId == ShortcutId);

            if (currentItem != null)
            {
                // The size is chosen without pricing, because pricing waits until all options are
                // loaded.
                OnSelectSize(Sizes.FirstOrDefault(x => IsShortcut ? x.UnitOfMeasureId == currentItem.SizeId : x.Id == currentItem.SizeId), false);
                if (!IsShortcut)
                {
                    Amount = currentItem.Quantity;
                }

                foreach (var option in currentItem.Options)
                {
                    // Saved options are matched by parent group and item ID. Those that no longer
                    // exist are skipped quietly.
                    var item = GetOption(option.ParentItemId, option.ItemId);
                    item?.LoadSavedOption(option);
                }

                // Groups are validated first, then the summary is built, then the configurator
                // price, and last the subtotal, which depends on that price.
                ValidateGroups();
                ValidateConfigurator();
                UpdateConfiguratorPrice();
                UpdateItemPrice();
            }
        }

        /// <summary>
        /// Replays an earlier order line. Only options whose linked parent is this item, or its
        /// ItemId in shortcut mode, are loaded, and each is matched by ItemId alone to the first
        /// option found in any group.
        /// </summary>
        public void PopulatePreOrder(OrderItemData orderItem)
        {
            OnSelectSize(Sizes.FirstOrDefault(x => IsShortcut ? x.UnitOfMeasureId == orderItem.SizeId : x.Id == orderItem.SizeId), false);
            Amount = (int)orderItem.Quantity;

            foreach (var option in orderItem.Options.Where(x => IsShortcut ? x.ParentLinkedItemId == ShortcutId : x.ParentLinkedItemId == Id))
            {
                var item = GetOptionByItemId(option.ItemId);
                if (item != null)
                {
                    item.LoadOrderOption(option);
                }
            }

            ValidateGroups();
            ValidateConfigurator();
            UpdateConfiguratorPrice();
            UpdateItemPrice();
        }

        /// <summary>
        /// Size problems and single-option flags are not checked here, only group and parent rules.
        /// </summary>
        public bool IsConfigurationValid()
        {
            return !Groups.Any(x => x.InvalidGroup || x.InvalidParentGroup);
        }

        public CartItem CreateCartItem(CartItem editingItem, UpsellSource upsellSource)
        {
            // Shortcut lines are priced from their options only, while fresh items use the full
            // subtotal. SizeId and PricingRuleId fall back to -1 without a size, but LineId reads
            // SelectedSize directly.
            return new CartItem(editingItem?.Guid ?? new Guid())
            {
                ItemId = IsShortcut ? ShortcutId : Id,
                Quantity = Amount,
                Name = Name,
                SizeId = SelectedSize != null ? IsShortcut ? SelectedSize.UnitOfMeasureId : SelectedSize.Id : -1,
                SizeName = PreviousConfigurator == null && SelectedSize != null ? SelectedSize.ShortName : string.Empty,
                Price = GetBasePrice(),
                Options = GetConfigurator(),
                ShortcutItems = new List<CartItem>(),
                CategoryId = CategoryId,
                PricingRuleId = SelectedSize != null ? SelectedSize.PricingRuleId : -1,
                TaxCodeId = TaxCodeId,
                TotalPrice = IsShortcut ? ConfiguratorPrice * Amount : Subtotal,
                TotalPriceNoTaxes = IsShortcut ? ConfiguratorPrice * Amount : Subtotal,
                StructureId = _item.StructureId,
                ShortcutId = ShortcutId,
                IsDiscountable = _item.IsDiscountable,
                UpsellSource = editingItem != null ? editingItem.UpsellSource : upsellSource,
                IsPriceOverwritten = false,
                PriceOverwritten = decimal.Zero,
                IsSelected = false,
                LineId = SelectedSize.LineId
            };
        }

        /// <summary>
        /// Refreshes the None choice before validating, so the group rules see whether None is
        /// selected.
        /// </summary>
        private void ValidateGroups()
        {
            foreach (var group in Groups)
            {
                group.UpdateNoneOption();
                group.ValidateGroup();
                group.UpdateSummary();
            }
        }

        /// <summary>
        /// Looks in a group's main options first and then in its extra options.
        /// </summary>
        private OptionBase GetOption(int parentItemId, int itemId)
        {
            var parent = Groups.FirstOrDefault(x => x.ItemId == parentItemId);

            if (parent == null)
            {
                return null;
            }

            var option = parent.Options.FirstOrDefault(x => x.ItemId == itemId);

            if (option == null)
            {
                option = parent.MoreOptions.FirstOrDefault(x => x.ItemId == itemId);
            }

            return option;
        }

        private OptionBase GetOptionByItemId(int itemId)
        {
            return Groups.SelectMany(x => x.Options.Union(
                x.MoreOptions)).FirstOrDefault(x => x.ItemId == itemId);
        }

        /// <summary>
        /// Sets each group's starting status, then opens the _itemCreated gate, and only after that
        /// runs the first price pass.
        /// </summary>
        private void InitItem()
        {
            foreach (var group in Groups)
            {
                group.UpdateGroupStatus();
            }

            _itemCreated = true;

            UpdateShortcutItems();
            UpdateConfiguratorPrice();
            UpdateItemPrice();
        }

        /// <summary>
        /// Sets the flag and label shown for the first problem. The order is size, then an invalid
        /// option in any group (labelled with that option's name), then group rules, and an empty
        /// label when everything passes.
        /// </summary>
        private void ValidateConfigurator()
        {
            if (InvalidSizeSelection)
            {
                HasInvalidGroup = true;
                NextInvalidGroup = "Choose Size";
            }
            else
            {
                var invalidGroup = Groups.FirstOrDefault(x => x.HasInvalidOption) ??
                    Groups.FirstOrDefault(x => x.InvalidGroup || x.InvalidParentGroup);

                if (invalidGroup != null)
                {
                    HasInvalidGroup = true;
                    NextInvalidGroup = invalidGroup.HasInvalidOption ?
                        invalidGroup.AllOptions.FirstOrDefault(x => x.InvalidOption)?.Name :
                        invalidGroup.Name;
                }
                else
                {
                    HasInvalidGroup = false;
                    NextInvalidGroup = string.Empty;
                }
            }

            RaisePropertyChanged("InvalidSizeSelection");
        }

        /// <summary>
        /// Runs on every change to a group's selection. Linked items are refreshed first because
        /// they also revalidate.
        /// </summary>
        private void OnConfiguratorChanged()
        {
            UpdateShortcutItems();
            UpdateConfiguratorPrice();
            UpdateItemPrice();
        }

        /// <summary>
        /// Rebuilds a saved cart line from current item data to check that it can still be ordered.
        /// It returns false without changing the line if the size is now unavailable or a saved
        /// option is missing or out of stock. Otherwise it writes fresh prices, options and taxes
        /// back into savedItem and returns whether the groups pass their rules.
        /// </summary>
        public static bool CompareConfigurator(ItemData itemData, CartItem savedItem, List<OutOfStockItemData> outOfStockItems, List<TaxData> taxes, CartItem previousConfigurator = null)
        {
            var customizableItem = new CustomizableItem(itemData, outOfStockItems, previousConfigurator);

            if (previousConfigurator == null)
            {
                customizableItem.Amount = savedItem.Quantity;
            }

            // Disabled sizes count as missing, so a saved line whose size is now out of stock or
            // outside a deal fails.
            var size = customizableItem.IsShortcut ? customizableItem.Sizes.FirstOrDefault(x => x.UnitOfMeasureId == savedItem.SizeId && !x.IsDisabled) : customizableItem.Sizes.FirstOrDefault(x => x.Id == savedItem.SizeId && !x.IsDisabled);
            if (size == null)
            {
                return false;
            }

            customizableItem.OnSelectSize(size, false);
            // Defaults are cleared so that only the saved selections are loaded.
            customizableItem.ClearConfigurator();
            foreach (var option in savedItem.Options)
            {
                var item = customizableItem.GetOption(option.ParentItemId, option.ItemId);
                if (item == null)
                {
                    return false;
                }
                if (item.OutOfStock)
                {
                    return false;
                }
                item.LoadSavedOption(option);
            }

            customizableItem.ValidateGroups();
            customizableItem.ValidateConfigurator();
            customizableItem.UpdateConfiguratorPrice();
            customizableItem.UpdateItemPrice();

            // From here on the saved line is changed in place, even when the final validity check
            // returns false.
            savedItem.TotalPrice = savedItem.TotalPriceNoTaxes = customizableItem.IsShortcut ? customizableItem.ConfiguratorPrice * savedItem.Quantity : customizableItem.Subtotal;
            savedItem.Price = customizableItem.GetBasePrice();
            savedItem.Options = customizableItem.GetConfigurator();
            savedItem.PricingRuleId = customizableItem.SelectedSize != null ? customizableItem.SelectedSize.PricingRuleId : -1;
            savedItem.TaxCodeId = customizableItem.TaxCodeId;
            savedItem.SetTaxes(taxes);
            return customizableItem.IsConfigurationValid();
        }
    }
}
