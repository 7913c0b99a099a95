/*
 * Runs a multi-step wizard that fills a deal: each section of the deal becomes one step listing
 * the menu items its rules allow, plus a closing review step. Items are chosen or edited on a
 * separate customizer page, and the result comes back through OnNavigatedTo. That return adds or
 * replaces the item in the current step, then RefreshStatus and ProceedToNextStep re-evaluate the
 * step and advance once it holds enough items. On the review step, OnProceed sends every selected
 * item to DiscountHandler, applies the discount to the stored cart and navigates back to the order
 * details. Steps, SelectedStepIndex and SelectedStep must stay in step with each other, and
 * RefreshStatus is what resynchronises them.
 */
namespace Orders.ViewModels
{
    using Prism.Common;
    using Prism.Navigation;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Shared;
    using Xamarin.Essentials;
    using Orders.Views;

    public class DealWizardViewModel : ItemViewModelBase
    {
        private ObservableCollection<DiscountStep> _steps;
        private bool _stepsCompleted;
        private DiscountData _deal;
        private List<ItemData> _menuItems;
        private int _stepsCount;
        private int _selectedStepIndex;
        /// <summary>
        /// Set from the navigation parameters and used only to work out how many pages to pop when
        /// the deal is added to the cart.
        /// </summary>
        private bool _navigatedFromCart;
        private bool _navigatedFromDeals;
        private DiscountStep _selectedStep;
        private int _steperIndex;
        private string _description;
        /// <summary>
        /// Set when the user steps back, so that finishing a step does not move the wizard forward
        /// again until Proceed is pressed.
        /// </summary>
        private bool _autoProceedCanceled;

        public DealWizardViewModel(
            INavigationService navigationService)
            : base(navigationService, null, PageMessage.None)
        {
            SelectItemCommand = new XCommand(OnSelectItem);
            ProceedCommand = new XCommand(OnProceed);
            EditItemCommand = new XCommand(OnEditItem);
            RemoveItemCommand = new XCommand(OnRemoveItem);
            PreviousStepCommand = new XCommand(OnPreviousStep);
            CloseCommand = new XCommand(OnClose);
        }

        public ICommand SelectItemCommand { get; }

        public ICommand ProceedCommand { get; }

        public ICommand EditItemCommand { get; }

        public ICommand RemoveItemCommand { get; }

        public ICommand PreviousStepCommand { get; }

        public ICommand CloseCommand { get; }

        public ObservableCollection<DiscountStep> Steps
        {
            get => _steps;
            set => SetProperty(ref _steps, value);
        }


        /// <summary>
        /// Counts only the deal's sections, because the review step appended by CreateSteps is
        /// excluded.
        /// </summary>
        public int StepsCount
        {
            get => _stepsCount;
            set => SetProperty(ref _stepsCount, value);
        }

        public int SelectedStepIndex
        {
            get => _selectedStepIndex;
            set => SetProperty(ref _selectedStepIndex, value);
        }

        /// <summary>
        /// Mirrors SelectedStepIndex and is copied from it in RefreshStatus.
        /// </summary>
        public int SteperIndex
        {
            get => _steperIndex;
            set => SetProperty(ref _steperIndex, value);
        }

        public DiscountStep SelectedStep
        {
            get => _selectedStep;
            set => SetProperty(ref _selectedStep, value);
        }

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        /// <summary>
        /// True only when every step, including the empty review step, is within its limits and the
        /// wizard is showing the review step.
        /// </summary>
        public bool StepsCompleted
        {
            get
            {
                if (Steps != null && !Steps.Any(x => !x.IsSucceed))
                {
                    return SelectedStep.IsFinalStep;
                }

                return false;
            }
        }

        /// <summary>
        /// Reads the step by index rather than SelectedStep, so it reflects SelectedStepIndex even
        /// before RefreshStatus has caught SelectedStep up.
        /// </summary>
        public bool CanContinue => Steps != null && Steps[SelectedStepIndex].IsSucceed;

        public bool IsLastStep => Steps != null && SelectedStep.IsLastStep;

        /// <summary>
        /// The checks run in priority order, so a finished step reports its next action before any
        /// counting hint. For example, with MaximumGroupings 2 and one item chosen, 2 - 1 = 1 gives
        /// "SELECT ITEM"; with three chosen the step fails and the count exceeds 2, giving "REMOVE
        /// ITEM".
        /// </summary>
        public string NextInstruction
        {
            get
            {
                if (StepsCompleted)
                {
                    return "ADD TO CART";
                }

                if (SelectedStep != null && SelectedStep.IsLastStep && SelectedStep.IsSucceed)
                {
                    return "REVIEW DEAL";
                }

                if (SelectedStep != null && SelectedStep.IsSucceed)
                {
                    return "NEXT SECTION";
                }

                if (SelectedStep != null && SelectedStep.MaximumGroupings - SelectedStep.SelectedItemsCount == 1)
                {
                    return "SELECT ITEM";
                }

                if (SelectedStep != null && SelectedStep.SelectedItemsCount > SelectedStep.MaximumGroupings)
                {
                    return "REMOVE ITEM";
                }

                return "SELECT NEXT ITEM";
            }
        }

        /// <summary>
        /// Only back navigation from the customizer is handled; the returned item goes into
        /// whichever step is selected at that moment.
        /// </summary>
        public override void OnNavigatedTo(
            INavigationParameters parameters)
        {
            switch (parameters.GetNavigationMode())
            {
                case NavigationMode.Back:
                    {
                        if (parameters.TryGetValue(
                            "ItemAdded",
                            out CartItem newItem))
                        {
                            SelectedStep.SelectedItems.Add(newItem);
                            RefreshStatus();
                            ProceedToNextStep();
                        }


                        // An edited item is matched by Guid and replaced in place, keeping its
                        // position; if no match is found, nothing is replaced but the status is
                        // still refreshed.
                        if (parameters.TryGetValue(
                            "ItemEdited",
                            out CartItem cartItem))
                        {
                            var oldItem = SelectedStep.SelectedItems.FirstOrDefault(x => x.Guid == cartItem.Guid);
                            if (oldItem != null)
                            {
                                var itemIndex = SelectedStep.SelectedItems.IndexOf(oldItem);
                                SelectedStep.SelectedItems[itemIndex] = cartItem;
                            }

                            RefreshStatus();
                            ProceedToNextStep();
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Steps are built from the cached menu, and the first step is selected; when the deal has
        /// no sections, Steps stays null and no title or step is set.
        /// </summary>
        protected override void OnInitialize(
            INavigationParameters parameters)
        {
            parameters.TryGetValue(
                "FromCart",
                out _navigatedFromCart);
            parameters.TryGetValue(
                "FromDeals",
                out _navigatedFromDeals);

            if (parameters.TryGetValue(
                "Deal",
                out DiscountData deal))
            {
                _deal = deal;
                _menuItems = SessionServices.CachedMenu.Menu.Items;
                CreateSteps(
                    deal,
                    _menuItems);

                if (Steps == null)
                {
                    return;
                }

                // For a deal with three sections, Steps holds four entries, so StepsCount is 3.
                StepsCount = Steps.Count - 1;
                SelectedStepIndex = SteperIndex = 0;
                SelectedStep = Steps[0];
                Title = deal.Name;
                Description = deal.Description;
                RaisePropertyChanged(nameof(this.NextInstruction));
            }
        }

        /// <summary>
        /// Builds one step per section and then appends the review step, replacing Steps only when
        /// at least one section exists.
        /// </summary>
        private void CreateSteps(
            DiscountData deal,
            IEnumerable<ItemData> items)
        {
            var steps = new List<DiscountStep>();
            if (deal.Sections.Count == 0)
            {
                return;
            }

            foreach ((SectionData section, int index) in
                deal.Sections.Select((s, index) => (s, index)))
            {
                var step = new DiscountStep();
                step.RequiredItems = section.RequiredItems;
                step.MaximumGroupings = section.MaximumGroupings;
                var selectableItems = new List<DealItemWrapper>();

                // A section without rules offers the whole menu, each item carrying an empty rule.
                if (section.Rules.Count == 0)
                {
                    selectableItems.AddRange(items.Select(x => new DealItemWrapper(x, index, new RuleData())));
                }
                else
                {
                    // Rules naming a specific item sort ahead of the others. An item is taken if
                    // it matches the rule's item id or category id and, unless the rule's size id
                    // is zero, offers that size.
                    foreach (var rule in section.Rules.OrderBy(x => x.ItemId != 0 ? 0 : 1))
                    {
                        selectableItems.AddRange(items.Where(x => x.Id == rule.ItemId || x.CategoryId == rule.CategoryId)
                                                      .Where(x => rule.SizeId == 0 || x.Sizes.Any(s => s.SizeId == rule.SizeId))
                                                      .Select(x => new DealItemWrapper(x, index, rule)));
                    }
                }

                // DistinctBy keeps the first wrapper per item, so when an item matches both kinds
                // of rule, the item-specific rule sorted first is the one kept; the survivors are
                // then shown in menu view order.
                selectableItems = selectableItems.DistinctBy(x => x.Id).OrderBy(x => x.ViewOrder).ToList();

                step.AvailableItems = new ObservableCollection<DealItemWrapper>(selectableItems);
                step.IsLastStep = index == deal.Sections.Count - 1;
                steps.Add(step);
            }

            // The review step needs no items, since RequiredItems defaults to zero, and its very
            // high maximum keeps it counted as succeeded.
            var finalStep = new DiscountStep
            {
                IsFinalStep = true,
                MaximumGroupings = 999
            };

            steps.Add(finalStep);
            Steps = new ObservableCollection<DiscountStep>(steps);
            RaisePropertyChanged(nameof(this.StepsCompleted));
        }

        /// <summary>
        /// Opens the customizer for a new item in this section; the chosen item comes back as
        /// "ItemAdded" in OnNavigatedTo.
        /// </summary>
        private async Task OnSelectItem(
            object param)
        {
            if (param is DealItemWrapper itemWrapper)
            {
                // A step whose item count already equals its maximum accepts no more selections.
                if (SelectedStep.IsFulfilled || itemWrapper.IsUnavailable)
                    return;

                var parameters = new NavigationParameters();
                parameters.Add(
                    "ItemId",
                    itemWrapper.Id);
                parameters.Add(
                    "IsDealCart",
                    true);

                parameters.Add(
                    "SectionIndex",
                    itemWrapper.SectionIndex);

                parameters.Add(
                    "Deal",
                    _deal);

                // The two flags request modal and animated navigation, and the customizer opens
                // inside its own navigation page.
                await this.NavigationService.NavigateAsync(
                    "NavigationPage/CustomizerViewModel",
                    parameters, true, true);
            }
        }

        /// <summary>
        /// On the review step this commits the deal to the cart; on any other step it re-enables
        /// auto-advance and tries to move forward.
        /// </summary>
        private async Task OnProceed()
        {
            if (StepsCompleted)
            {
                var cart = StorageServices.Cart;
                // Flattens the chosen items of every step in step order; the review step adds none
                // of its own.
                var items = Steps.SelectMany(x => x.SelectedItems).ToList();
                var result = DiscountHandler.TryAddDiscount(_deal, cart, items);

                if (result.Result == DiscountResultType.Apply)
                {
                    // A deal that needs a buddy card without one asks the user to pick it, and
                    // aborts with an alert if none is chosen.
                    if (_deal.IsPinRequired && result.ActiveDiscount.BuddyCard == null)
                    {
                        var card = await ValidateBuddyCard();
                        if (!card.Success)
                        {
                            await DialogServices.DisplayAlertAsync(
                                string.Empty,
                                "No Buddy Card was selected",
                                DefaultErrorOkButton);
                            return;
                        }
                        else
                        {
                            result.ActiveDiscount.BuddyCard = card.Card;
                        }
                    }
                    cart.ActivateDiscount(result.ActiveDiscount);
                }

                // Every result other than Apply shows the handler's message and leaves the cart
                // untouched.
                if (result.Result != DiscountResultType.Apply)
                {
                    await DialogServices.DisplayAlertAsync(
                        string.Empty,
                        result.Message,
                        DefaultErrorOkButton);
                    return;
                }

                foreach (var item in items)
                {
                    item.UpdatedTime = DateTime.Now;
                }

                cart.AddItems(items);
                if (!cart.AddActiveDiscount(result.ActiveDiscount))
                {
                    await DialogServices.DisplayAlertAsync(string.Empty, "Attempt to add an item greater than discount price", DefaultErrorOkButton);
                    return;
                }

                StorageServices.Cart = cart;
                // Tells the order details page to reload its cart.
                var parameters = new NavigationParameters();

                parameters.Add(
                    "RefreshCart",
                    true);

                var params_ = parameters;
                Vibration.Vibrate();

                // The wizard is popped, and so are the deals page and the cart when they sit
                // below it (menu banner: one page, cart reward or deals: two, deals from the
                // cart: three).
                var path = "../" + (_navigatedFromDeals ? "../" : "") + (_navigatedFromCart ? "../" : "");
                await this.NavigationService.NavigateAsync(path + "OrderDetailViewModel", params_);
            }
            else
            {
                _autoProceedCanceled = false;
                RefreshStatus();
                ProceedToNextStep();
            }
        }

        /// <summary>
        /// Re-reads the step at SelectedStepIndex and raises change notifications for the computed
        /// properties, which have no setters to raise them on their own.
        /// </summary>
        private void RefreshStatus()
        {
            SelectedStep = Steps[SelectedStepIndex];
            SelectedStep.RefreshStep();
            SteperIndex = SelectedStepIndex;
            RaisePropertyChanged(nameof(this.CanContinue));
            RaisePropertyChanged(nameof(this.StepsCompleted));
            RaisePropertyChanged(nameof(this.IsLastStep));
            RaisePropertyChanged(nameof(this.NextInstruction));
        }

        /// <summary>
        /// Advances only when the current step is within its limits and is not the last index.
        /// After a step back, the flag keeps the index in place and only refreshes.
        /// </summary>
        private void ProceedToNextStep()
        {
            if (SelectedStep.IsSucceed && SelectedStepIndex < Steps.Count - 1)
            {
                if (!_autoProceedCanceled)
                {
                    SelectedStepIndex++;
                }

                RefreshStatus();

                // Entering the review step rebuilds its list as read-only wrappers, one per chosen
                // item with its quantity, from every section step in order.
                if (SelectedStep.IsFinalStep)
                {
                    var items = new List<DealItemWrapper>();
                    for (var i = 0; i < Steps.Count - 1; i++)
                    {
                        foreach (var item in Steps[i].SelectedItems)
                        {
                            var wrapper = new DealItemWrapper(_menuItems.FirstOrDefault(x => x.Id == item.ItemId), item.Quantity);
                            items.Add(wrapper);
                        }
                    }

                    SelectedStep.AvailableItems = new ObservableCollection<DealItemWrapper>(items);
                }
            }
        }

        /// <summary>
        /// Any out-of-stock warning is informational: the customizer opens with the existing item
        /// either way, and the edit returns as "ItemEdited".
        /// </summary>
        private async Task OnEditItem(object param)
        {
            if (param is CartItem cartItem)
            {
                // Refreshes the session's out-of-stock list before checking the item's size and id
                // against it.
                await UpdateOutOfStockItems();
                if (SessionServices.OutOfStockItems.Any(y => y.UnitId == cartItem.SizeId && y.Id == cartItem.ItemId))
                {
                    await DialogServices.DisplayAlertAsync(string.Empty, "Item out of stock", DefaultErrorOkButton);
                }

                var navigationParams = new NavigationParameters();
                navigationParams.Add(
                    "ItemId",
                    cartItem.ItemId);

                navigationParams.Add(
                    "EditingItem",
                    cartItem);

                navigationParams.Add(
                    "IsDealCart",
                    true);

                // The current step index serves as the section index, which matches the section
                // order CreateSteps used.
                navigationParams.Add(
                    "SectionIndex",
                    SelectedStepIndex);

                navigationParams.Add(
                    "Deal",
                    _deal);

                await this.NavigationService.NavigateAsync(
                    "NavigationPage/CustomizerViewModel",
                    navigationParams, true, true);
            }
        }

        /// <summary>
        /// Removal refreshes the step's status but never changes which step is shown.
        /// </summary>
        private void OnRemoveItem(object param)
        {
            if (param is CartItem cartItem)
            {
                SelectedStep.SelectedItems.Remove(cartItem);
                RefreshStatus();
            }
        }

        /// <summary>
        /// Moves back one step and suppresses auto-advance until Proceed is pressed.
        /// </summary>
        private void OnPreviousStep()
        {
            if (SelectedStepIndex > 0)
            {
                _autoProceedCanceled = true;
                SelectedStepIndex--;
                RefreshStatus();
            }
        }

        private async void OnClose()
        {
            await NavigationService.GoBackAsync();
        }
    }

    /// <summary>
    /// Wraps a menu item either as a selectable choice tied to a section and rule, or as a
    /// read-only line with a quantity on the review step.
    /// </summary>
    public class DealItemWrapper : ItemWrapper
    {
        public DealItemWrapper(
            ItemData data,
            int sectionIndex,
            RuleData rule)
            : base(data)
        {
            SectionIndex = sectionIndex;
            Rule = rule;
        }
        /// <summary>
        /// Used for the review summary: it carries no section index or rule, and its quantity is
        /// fixed.
        /// </summary>
        public DealItemWrapper(
            ItemData data,
            int quantity)
            : base(data)
        {
            Quantity = quantity;
            IsReadonly = true;
        }

        public int SectionIndex { get; }

        public RuleData Rule { get; }

        public bool IsReadonly { get; }

        public int Quantity { get; }
    }

    /// <summary>
    /// Tracks the choices made for one deal section and judges them against that section's minimum
    /// and maximum.
    /// </summary>
    public class DiscountStep : ViewModelBase
    {

        private ObservableCollection<DealItemWrapper> _availableItems;
        private ObservableCollection<CartItem> _selectedItems;

        public DiscountStep()
        {
            AvailableItems = new ObservableCollection<DealItemWrapper>();
            SelectedItems = new ObservableCollection<CartItem>();
        }

        public int RequiredItems { get; set; }

        public int MaximumGroupings { get; set; }

        public bool IsLastStep { get; set; }

        public bool IsFinalStep {get; set;}

        public ObservableCollection<CartItem> SelectedItems
        {
            get => _selectedItems;
            set => SetProperty(ref _selectedItems, value);
        }

        public ObservableCollection<DealItemWrapper> AvailableItems
        {
            get => _availableItems;
            set => SetProperty(ref _availableItems, value);
        }

        /// <summary>
        /// Counts units rather than lines: two cart items with quantities 1 and 2 give 3.
        /// </summary>
        public int SelectedItemsCount => SelectedItems.Sum(x => x.Quantity);

        /// <summary>
        /// Succeeds when the count lies between RequiredItems and MaximumGroupings inclusive; for
        /// Required 1 and Max 3, counts 1 to 3 pass and 4 fails.
        /// </summary>
        public bool IsSucceed
        {
            get { return SelectedItemsCount >= RequiredItems && SelectedItemsCount <= MaximumGroupings; }
        }

        /// <summary>
        /// Requires the count to hit the maximum exactly, so with Required 1 and Max 3 only a count
        /// of 3 blocks further selection.
        /// </summary>
        public bool IsFulfilled
        {
            get { return SelectedItemsCount >= RequiredItems && SelectedItemsCount == MaximumGroupings; }
        }

        /// <summary>
        /// The derived properties read SelectedItems directly, so they must be re-announced after
        /// any add, replace or remove.
        /// </summary>
        public void RefreshStep()
        {
            RaisePropertyChanged(nameof(this.IsSucceed));
            RaisePropertyChanged(nameof(this.SelectedItemsCount));
            RaisePropertyChanged(nameof(this.SelectedItems));
            RaisePropertyChanged(nameof(this.IsFulfilled));
        }
    }
}
