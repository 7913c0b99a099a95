/*
 * Holds one option group of a configurable item: it builds option objects from ItemOptionData,
 * splits them into a main list and a "more options" list by IsRecommended, and keeps validity,
 * summary text, requirement text and expansion state bound for the view. Options get
 * UpdateGroupStatus, OnSelectOption and UpdateGroupQuantitySelection as callbacks, so each click
 * or quantity change flows back here to enforce single choice, refresh the None option, rebuild
 * the texts and revalidate. A nested group hands validation to its parent through a callback, and
 * its owner can push results back with SetParentValidation and SetGroupValidation.
 * CheckOptionsAvailability reapplies size and stock limits to every option.
 */
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Shared
{
    public class OptionGroup : BindableBase
    {
        #region Fields

        private readonly ItemOptionData _data;
        private readonly Action _onConfiguratorChanged;
        /// <summary>
        /// Called with the parent's ItemId instead of setting InvalidParentGroup locally whenever
        /// this group is nested.
        /// </summary>
        private readonly Action<int> _validateParentGroup;

        /// <summary>
        /// True until the first UpdateGroupStatus call; that call skips the automatic None update
        /// once for a group that requires a selection.
        /// </summary>
        private bool _isFirstUpdate;

        private ObservableCollection<OptionBase> _options;
        private ObservableCollection<OptionBase> _moreOptions;
        private bool _invalidGroup;
        private bool _invalidParentGroup;
        private string _summary;
        private string _invalidDescription;
        private bool _isExpanded;

        #endregion

        #region Properties

        /// <summary>
        /// Optional and assigned from outside; it is executed with a null parameter after every
        /// availability check.
        /// </summary>
        public ICommand ForceUpdateSizeCommand { get; set; }

        public ItemOptionData Parent { get; }

        public int ItemId => _data.ItemId;

        public string Name => _data.Name;

        public int ChildId => _data.ChildId;

        public double Maximum => _data.Maximum;

        /// <summary>
        /// A required group whose stored minimum is 0 is treated as needing 1; e.g.
        /// RequireSelection true with Minimum 0 gives 1, while a stored Minimum of 2 stays 2.
        /// </summary>
        public double Minimum => _data.RequireSelection && _data.Minimum == 0 ? 1 : _data.Minimum;

        public int? MaximumOptions => _data.MaximumOptions;

        public bool ShowNone => _data.ShowNone;

        public double FreeOptions => _data.FreeOptions;

        public List<PriceDeductionData> PriceDeductions => _data.PriceDeductions;

        public bool HasParent => Parent != null;

        /// <summary>
        /// Counts only options that are neither disabled nor out of stock, across both lists;
        /// UpdateInvalidDescription uses it to report a required group as unavailable.
        /// </summary>
        public bool HasOptions => Options.Count(x => !x.IsDisabled && !x.OutOfStock) > 0 || MoreOptions.Count(x => !x.IsDisabled && !x.OutOfStock) > 0;

        /// <summary>
        /// Unlike HasOptions, out-of-stock entries still count here; only disabled ones are
        /// excluded.
        /// </summary>
        public bool HasMoreOptions => MoreOptions.Count(x => !x.IsDisabled) > 0;

        public bool IsNoneSelected => Options.Any(x => x.IsNoneOption && x.IsUsed);

        /// <summary>
        /// Sums whole quantities, so a light quantity option of 0.5 counts as 1. This total drives
        /// validation, the None option and the maximum message.
        /// </summary>
        public double GetQuantity() => Options.Sum(x => x.GetWholeQuantity()) + MoreOptions.Sum(x => x.GetWholeQuantity());

        /// <summary>
        /// Counts distinct options with a positive whole quantity, e.g. amounts 3 and 1 give
        /// GetQuantity 4 but a selection count of 2.
        /// </summary>
        public double GetSelectionQuantity() => Options.Where(x => x.GetWholeQuantity() > 0).Count() + MoreOptions.Where(x => x.GetWholeQuantity() > 0).Count();

        /// <summary>
        /// Union yields main options first, then more options, skipping duplicate references.
        /// </summary>
        public IEnumerable<OptionBase> AllOptions => Options.Union(MoreOptions);

        public bool HasInvalidOption => AllOptions.Any(x => x.InvalidOption);

        public ObservableCollection<OptionBase> Options
        {
            get => _options;
            set => SetProperty(ref _options, value);
        }

        public ObservableCollection<OptionBase> MoreOptions
        {
            get => _moreOptions;
            set => SetProperty(ref _moreOptions, value);
        }

        public bool InvalidGroup
        {
            get => _invalidGroup;
            private set => SetProperty(ref _invalidGroup, value);
        }

        public bool InvalidParentGroup
        {
            get => _invalidParentGroup;
            private set => SetProperty(ref _invalidParentGroup, value);
        }

        public string Summary
        {
            get => _summary;
            set => SetProperty(ref _summary, value);
        }

        public string InvalidDescription
        {
            get => _invalidDescription;
            set => SetProperty(ref _invalidDescription, value);
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetProperty(ref _isExpanded, value);
        }

        #endregion

        #region Constructors

        public OptionGroup(ItemOptionData data, ItemOptionData parent, Action onConfiguratorChanged, Action<int> validateParentGroup)
        {
            _data = data;
            _onConfiguratorChanged = onConfiguratorChanged;
            _validateParentGroup = validateParentGroup;

            _isFirstUpdate = true;

            Parent = parent;

            CreateOptions(data);
        }

        #endregion

        #region Public Methods

        public void CheckOptionsAvailability(int sizeId, List<OutOfStockItemData> outOfStockItems)
        {
            foreach (var option in Options)
            {
                option.SetAvailability(sizeId, outOfStockItems);
            }

            foreach (var option in MoreOptions)
            {
                option.SetAvailability(sizeId, outOfStockItems);
            }

            UpdateMoreOptions();

            ForceUpdateSizeCommand?.Execute(null);
        }

        private void UpdateMoreOptions()
        {
            // With no main options, every more option is promoted into a new main collection and
            // the more list is emptied in place, so the view shows a single list.
            if (Options.Count == 0)
            {
                Options = new ObservableCollection<OptionBase>(MoreOptions);
                MoreOptions.Clear();
            }

            // HasMoreOptions is computed, so its change is raised by hand.
            RaisePropertyChanged(nameof(HasMoreOptions));
        }

        public void ValidateGroup()
        {
            var totalQuantity = GetQuantity();

            // A null or non-positive MaximumOptions means no limit on how many distinct options
            // may be chosen.
            var invalidByMaximumOptions = MaximumOptions is int m && m > 0 && GetSelectionQuantity() > m;
            // Because && binds tighter than ||, the group is invalid when a positive maximum is
            // exceeded, or when the total is below the minimum, unless the group shows None and
            // None is selected. A Maximum of 0 therefore sets no upper limit.
            var invalidMaximum = Maximum > 0 && totalQuantity > Maximum || (totalQuantity < Minimum && (!ShowNone || !IsNoneSelected));
            // A ShowNone group with a total of 0 has neither a real option nor None chosen, so it
            // is invalid.
            var invalidShowNone = totalQuantity == 0 && ShowNone;

            InvalidGroup = invalidMaximum || invalidByMaximumOptions || invalidShowNone;

            // A nested group leaves the combined result to the parent callback; a top-level group
            // is its own parent result.
            if (HasParent)
            {
                _validateParentGroup(Parent.ItemId);
            }
            else
            {
                InvalidParentGroup = InvalidGroup;
            }
        }

        public void UpdateGroupStatus()
        {
            if (_data.ShowNone)
            {
                // On the first call, a group that requires a selection keeps None unselected so
                // the user must choose; later calls always refresh None.
                if (_isFirstUpdate)
                {
                    _isFirstUpdate = false;

                    if (!_data.RequireSelection)
                    {
                        UpdateNoneOption();
                    }
                }
                else
                {
                    UpdateNoneOption();
                }
            }

            // Summary and description come first and validation last, so the parent callback runs
            // after InvalidGroup is up to date.
            UpdateSummary();
            UpdateInvalidDescription();
            ValidateGroup();
        }

        public void SetParentValidation(bool isInvalid)
        {
            InvalidParentGroup = isInvalid;
        }

        public void SetGroupValidation(bool isInvalid)
        {
            InvalidGroup = isInvalid;
        }

        public void ClearSelection()
        {
            // The None option is selected rather than cleared, returning the group to its
            // nothing-chosen state; group status is not refreshed here.
            foreach (var option in Options.Union(MoreOptions))
            {
                if (option.IsNoneOption && option is UniqueSelectionOption o)
                {
                    o.IsSelected = true;
                }
                else
                {
                    option.ClearSelection();
                }
            }
        }

        public void SetDefaultVisibility()
        {
            // Reads InvalidGroup, so it reflects the last validation and should follow it.
            IsExpanded = _data.ShowExpanded || InvalidGroup;
        }

        #endregion

        #region Private Methods

        private void CreateOptions(ItemOptionData group)
        {
            var options = new ObservableCollection<OptionBase>();
            var moreOptions = new ObservableCollection<OptionBase>();

            if (group.ShowNone)
            {
                // None is always the first entry of the main list, and UpdateNoneOption looks for
                // it only there.
                options.Add(OptionBase.CreateNone(group, UpdateGroupStatus, _onConfiguratorChanged, OnSelectOption));
            }

            foreach (var option in group.Options)
            {
                // Equivalent to IsRecommended not being false: null or true go to the main list,
                // and only an explicit false goes to more options.
                if (!option.IsRecommended.HasValue || (option.IsRecommended.HasValue && option.IsRecommended.Value))
                {
                    // Each option gets UpdateGroupStatus as its validate callback, so any option
                    // change refreshes the whole group.
                    options.Add(OptionBase.Create(option, group, UpdateGroupStatus, _onConfiguratorChanged, UpdateGroupQuantitySelection, OnSelectOption));
                }
                else
                {
                    moreOptions.Add(OptionBase.Create(option, group, UpdateGroupStatus, _onConfiguratorChanged, UpdateGroupQuantitySelection, OnSelectOption));
                }
            }

            Options = options;
            MoreOptions = moreOptions;
        }

        private void UpdateGroupQuantitySelection(OptionBase option)
        {
            // Only groups limited to one distinct option react: every option with a different
            // ItemId in both lists is cleared, and the calling quantity option is left untouched.
            if (_data.MaximumOptions == 1 && option is QuantityOption selectedQuantityOption)
            {
                foreach (var item in Options.Where(x => x.ItemId != selectedQuantityOption.ItemId))
                {
                    item.ClearSelection();
                }

                foreach (var item in MoreOptions.Where(x => x.ItemId != selectedQuantityOption.ItemId))
                {
                    item.ClearSelection();
                }
            }
        }

        public void UpdateNoneOption()
        {
            if (Options.FirstOrDefault(x => x.IsNoneOption) is UniqueSelectionOption o)
            {
                // The decrement assumes a selected None adds 1 to GetQuantity. E.g. a total of 1
                // with None selected gives 0 and None stays selected, while a total of 3 gives 2
                // and None is deselected.
                var quantity = GetQuantity();

                if (o.IsSelected)
                {
                    quantity --;
                }

                o.IsSelected = quantity == 0;
            }
        }

        public void UpdateSummary()
        {
            var summary = string.Empty;

            foreach (var option in Options)
            {
                // Uses the raw quantity, so any positive amount, including a light 0.5, lists the
                // option name.
                if (option.GetQuantity() > 0)
                {
                    summary += $"{option.Name}, ";
                }
            }

            foreach (var option in MoreOptions)
            {
                if (option.GetQuantity() > 0)
                {
                    summary += $"{option.Name}, ";
                }
            }

            if (!string.IsNullOrEmpty(summary))
            {
                // Drops the trailing comma and space left after the last name.
                summary = summary.Substring(0, summary.Length -2);
            }

            Summary = summary;
        }

        public void UpdateInvalidDescription()
        {
            var invalidDescription = string.Empty;

            // Branches are tried in order and the first match wins, so an exceeded maximum always
            // takes precedence over the requirement text.
            if (GetQuantity() > Maximum)
            {
                invalidDescription = $"Reduce total quantity to {Maximum} or less";
            }
            else if (Maximum == 1 && Minimum == 1)
            {
                // Exactly one required pick; the unavailable text replaces it when no enabled,
                // in-stock option remains.
                if (!HasOptions)
                {
                    invalidDescription = "This required item is temporarily unavailable";
                }
                else
                {
                    invalidDescription = "Required";
                }
            }
            else if (Minimum == 0)
            {
                // A maximum of 1 shows plain "Optional"; any other shows the limit, e.g. "Optional
                // (up to 3)".
                if (Maximum == 1)
                {
                    invalidDescription = "Optional";
                }
                else
                {
                    invalidDescription = $"Optional (up to {Maximum})";
                }
            }
            else if (Minimum > 0 && Minimum < 1)
            {
                // Fractional minimums between 0 and 1 are reported as required.
                if (!HasOptions)
                {
                    invalidDescription = "This required item is temporarily unavailable";
                }
                else
                {
                    invalidDescription = $"Required (up to {Maximum})";
                }
            }
            else if (Minimum >= 1)
            {
                if (!HasOptions)
                {
                    invalidDescription = "This required item is temporarily unavailable";
                }
                else
                {
                    // E.g. Minimum 2 and Maximum 4 give "Select at least 2, maximum 4"; a negative
                    // minimum matches no branch and leaves the text empty.
                    invalidDescription = $"Select at least {Minimum}, maximum {Maximum}";
                }
            }

            InvalidDescription = invalidDescription;
        }

        private void OnSelectOption(OptionBase option)
        {
            // Only single-choice and multi-choice options are handled; any other option kind
            // passed in is ignored.
            if (option is UniqueSelectionOption o1)
            {
                // Clicks on out-of-stock options are ignored without any status update.
                if (o1.OutOfStock)
                {
                    return;
                }

                // Clicking the already selected single-choice option deselects it, so the group
                // can end up empty until UpdateGroupStatus reselects None.
                if (o1.IsSelected)
                {
                    o1.IsSelected = false;
                }
                else
                {
                    // Every option in both lists, including None and quantity options, is cleared
                    // before the clicked one is selected, which keeps at most one choice.
                    foreach (var item in Options)
                    {
                        item.ClearSelection();
                    }

                    foreach (var item in MoreOptions)
                    {
                        item.ClearSelection();
                    }

                    o1.IsSelected = true;
                }

                // None, summary and validation are refreshed before the configurator is told.
                UpdateGroupStatus();
                _onConfiguratorChanged();
            }
            else if (option is MultiSelectionOption o2)
            {
                if (o2.OutOfStock)
                {
                    return;
                }

                // Multi-choice options toggle without touching the others; the group maximum is
                // enforced only by validation.
                o2.IsSelected = !o2.IsSelected;

                UpdateGroupStatus();
                _onConfiguratorChanged();
            }
        }

        #endregion
    }
}
