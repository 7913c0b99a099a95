/*
 * Drives a store menu screen. Refresh loads the menu for the current store and order type, either
 * from the session cache or from the store service. It wraps the menu's items and turns its
 * templates into a category strip plus a dictionary of item lists per category. Favourites and
 * daily specials are added as extra categories under negative keys. The selected category, a stack
 * of categories left while drilling into templates, and the search text decide what CategoryItems
 * and Items return. Selecting an item re-checks stock before opening the customizer, selecting a
 * template drills into its nested list, and banners can open an item, switch category or apply a
 * deal.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Shared;
using Orders.Api.Data;
using Prism.Navigation;
using Orders.Services.Events;
using Prism.Events;
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;

namespace Orders.ViewModels
{
    /// <summary>
    /// Reads two navigation parameters: PreselectTemplate on every arrival and FromRepeatOrder on
    /// initialization.
    /// </summary>
    public class NewStoreMenuViewModel : OrdersViewModelBase
    {
        #region Constants

        /// <summary>
        /// Negative ids for the two synthetic categories, used both as CategoryFilter ids and as
        /// keys in _categoryItems. The menu's own -1 values for InitialTemplateId,
        /// SpecialsTemplateId and the banner ids are a separate "none" marker.
        /// </summary>
        private const int _favoriteId = -1;
        private const int _dailySpecialId = -2;

        #endregion

        #region Fields

        private readonly IKeyboardServices _keyboardServices;
        /// <summary>
        /// One wrapper per menu item, rebuilt on every Refresh. It feeds Items, CategoryItems when
        /// no category is selected, the stock updates and item lookups by id.
        /// </summary>
        private IEnumerable<ItemWrapper> _items;
        private List<HeaderItemData> _bannerImages;
        private CategoryFilter _selectedCategory;
        private string _searchString;
        private string _divisionUuid;
        private OrderType _orderType;
        /// <summary>
        /// True when the last Refresh fetched the menu from the store service; SetFavoriteItems
        /// then refetches the favourites as well.
        /// </summary>
        private bool _needToRefreshMenu;
        private List<TemplateData> _templates;
        private List<FavoriteItemData> _userFavorites;
        private bool _showHeader;
        private string _previousCategory;
        private bool _hasPreviousCategory;
        /// <summary>
        /// Stack of categories left by drilling into templates. Its last entry is where Back
        /// returns, and PreviousCategory and HasPreviousCategory describe the entry that becomes
        /// current after one more Back.
        /// </summary>
        private List<CategoryFilter> _previousCategories = new List<CategoryFilter>();
        /// <summary>
        /// Maps a category or template id to the items shown for it. It is recreated at the start
        /// of each Refresh and filled by SetDailySpecials, BuildCategoryItems and SetFavoriteItems
        /// in that order. Dictionary.Add is used, so each key may be added only once per Refresh.
        /// </summary>
        private Dictionary<int, List<ItemWrapper>> _categoryItems;
        private ObservableCollection<CategoryFilter> _categories;
        private bool _showCategoryShadows;
        private bool _showItemShadows;
        private ItemWrapper _selectedItem;
        private bool _mobileAllowSearch;
        private Thickness _keyboardMargin;
        private bool _isSearchFocused;
        /// <summary>
        /// Skips one DeepValidationCart call; Refresh resets it so later refreshes validate the
        /// cart again.
        /// </summary>
        private bool _fromRepeatOrder;

        #endregion

        #region Constructors

        public NewStoreMenuViewModel(INavigationService navigationService, IEventAggregator eventAggregator)
            : base(navigationService, eventAggregator, PageMessage.Menu)
        {
            // Keyboard tracking is wired only on iOS; elsewhere KeyboardMargin keeps the default
            // zero Thickness.
            if (Device.RuntimePlatform == "iOS")
            {
                _keyboardServices = DependencyService.Get<IKeyboardServices>();
                _keyboardServices.KeyboardHeightChanged += KeyboardHeightChanged;
                // Starting bottom margin of 100 until the first keyboard height arrives.
                KeyboardMargin = new Thickness(0, 0, 0, 100);
            }

            SelectCategoryCommand = new XCommand(OnSelectCategory);
            SelectItemCommand = new XCommand(OnSelectItem);
            BannerCommand = new XCommand(OnBanner);
            BackCategoryCommand = new XCommand(OnBackCategory);
            RefreshCommand = new XCommand(OnRefresh);
            DealsCommand = new XCommand(OnDeals);
            ShowVerticalBannerCommand = new XCommand(OnShowVerticalBanner);
        }

        #endregion

        #region Properties

        public ICommand SelectCategoryCommand { get; }
        public ICommand SelectItemCommand { get; }
        public ICommand BannerCommand { get; }
        public ICommand BackCategoryCommand { get; }
        public ICommand RefreshCommand { get; }
        public ICommand DealsCommand { get; }
        public ICommand ShowVerticalBannerCommand { get; }

        /// <summary>
        /// These are settable and called null-conditionally, so scrolling does nothing until
        /// something assigns them.
        /// </summary>
        public ICommand ScrollToTopCommand { get; set; }
        public ICommand ScrollToCategoryCommand { get; set; }
        public ICommand ScrollItemsToTopCommand { get; set; }

        public List<HeaderItemData> BannerImages { get => _bannerImages; set => SetProperty(ref _bannerImages, value); }
        public ObservableCollection<CategoryFilter> Categories { get => _categories; set => SetProperty(ref _categories, value); }
        public CategoryFilter SelectedCategory { get => _selectedCategory; set => SetProperty(ref _selectedCategory, value); }
        public ItemWrapper SelectedItem
        {
            get => _selectedItem;
            set
            {
                // When the value is non-null, OnSelectItem is queued on the main thread and the
                // selection is cleared afterwards, so the same item can be picked again. The reset
                // assigns null, which skips this branch and so cannot loop.
                SetProperty(ref _selectedItem, value);
                
                if (value != null)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                        {
                            await OnSelectItem(value);
                            SelectedItem = null;
                        }
                    );
                }
            }
        }

        public IEnumerable<ItemWrapper> Items
        {
            get
            {
                // With no search text, every item is returned with the most expensive first; the
                // result is null before the first Refresh.
                if (string.IsNullOrEmpty(SearchString))
                {
                    return _items?.OrderByDescending(x => x.DefaultPrice);
                }

                // The search is a trimmed, case-insensitive substring match on name or
                // description. For example, "  wrap " matches an item named "Chicken Wrap" and any
                // item whose description contains "WRAP".
                var search = SearchString.Trim();

                return _items.Where(x => (x.Name != null && x.Name.IndexOf(search, StringComparison.InvariantCultureIgnoreCase) != -1)
                                         || (x.Description != null && x.Description.IndexOf(search, StringComparison.InvariantCultureIgnoreCase) != -1))
                             .OrderByDescending(x => x.DefaultPrice);
            }
        }

        public string SearchString
        {
            get => _searchString;
            set
            {
                // Only a real change scrolls to the top and re-raises Items. Items is computed and
                // has no notification of its own.
                var changed = SetProperty(ref _searchString, value);

                if (changed)
                {
                    ScrollToTopCommand?.Execute(null);

                    RaisePropertyChanged(nameof(Items));
                }
            }
        }

        public bool ShowHeader { get => _showHeader; set => SetProperty(ref _showHeader, value); }
        public string PreviousCategory { get => _previousCategory; set => SetProperty(ref _previousCategory, value); }
        public bool HasPreviousCategory { get => _hasPreviousCategory; set => SetProperty(ref _hasPreviousCategory, value); }
        public bool ShowCategoryShadows { get => _showCategoryShadows; set => SetProperty(ref _showCategoryShadows, value); }
        public bool MobileAllowSearch { get => _mobileAllowSearch; set => SetProperty(ref _mobileAllowSearch, value); }
        public Thickness KeyboardMargin { get => _keyboardMargin; set => SetProperty(ref _keyboardMargin, value); }
        public bool IsSearchFocused { get => _isSearchFocused; set => SetProperty(ref _isSearchFocused, value); }

        public IEnumerable<ItemWrapper> CategoryItems
        {
            get
            {
                // No selected category means every item, sorted by price the same way as Items.
                if (SelectedCategory == null)
                {
                    return _items?.OrderByDescending(x => x.DefaultPrice).ToList();
                }
                else
                {
                    // An id with no entry in _categoryItems gives null rather than an empty list.
                    if (_categoryItems.ContainsKey(SelectedCategory.Id))
                    {
                        return _categoryItems[SelectedCategory.Id];
                    }
                    else
                    {
                        return null;
                    }
                }
            }
        }

        #endregion

        #region Overrides of ViewModelBase

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            // On a back navigation the favourites are rebuilt only when the session flag asks for
            // it; SetFavoriteItems clears that flag.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                if (SessionServices.RefreshFavoriteItems)
                {
                    await ExecuteBlocking(SetFavoriteItems);
                }
            }

            // A template handed in by the caller is opened only after the search text and focus
            // are cleared.
            if(parameters.TryGetValue("PreselectTemplate", out ItemWrapper templateId))
            {
                IsSearchFocused = false;
                SearchString= string.Empty;
                await PreselectTemplate(templateId);
            }

            base.OnNavigatedTo(parameters);
        }
        protected override async Task OnInitializeAsync(INavigationParameters parameters)
        {
            // Division and shadow settings must be set before Refresh. Refresh compares
            // _divisionUuid with the cached menu's division to decide whether to refetch; with no
            // stored store, the division stays null.
            var storeData = StorageServices.LatestStore;

            if (storeData != null)
            {
                _divisionUuid = storeData.LocationGuid;
                _showItemShadows = storeData.ShowItemDropShadows;
                ShowCategoryShadows = storeData.ShowCategoryDropShadows;
            }

            // When the parameter is absent, the flag is left false, so the cart is validated.
            parameters.TryGetValue("FromRepeatOrder", out _fromRepeatOrder);

            // The obsolete-item removal and cart status update run after Refresh, so they see the
            // freshly built menu.
            await Refresh();
            RemoveObsoleteItems();
            UpdateCartStatus();
        }

        protected override async Task OnProceedOrder()
        {
            await NavigationService.NavigateAsync("OrderDetailViewModel");
        }

        #endregion

        #region Overrides of OrdersViewModelBase

        protected override void UpdateMenuOutOfStock()
        {
            // An item stays enabled while at least one of its sizes has no out-of-stock entry.
            // Example: sizes 1 and 2 with an entry for UnitId 1 only keeps the item enabled, while
            // entries for both disable it. An item with no sizes but any entry is disabled, and
            // unconfigurable items are disabled regardless.
            var outOfStockItems = SessionServices.OutOfStockItems;

            foreach (var item in _items)
            {
                if (item.UnConfigurable)
                {
                    DisableItem(item);
                }
                else
                {
                    var outOfStockItem = outOfStockItems.Where(x => x.Id == item.Id);

                    if (outOfStockItem.Count() == 0 || item.Sizes.Any(x => !outOfStockItem.Any(y => y.UnitId == x.SizeId)))
                    {
                        EnableItem(item);
                    }
                    else
                    {
                        DisableItem(item);
                    }
                }
            }

            // Both computed lists are re-raised so bindings re-read the enabled state.
            RaisePropertyChanged(nameof(Items));
            RaisePropertyChanged(nameof(CategoryItems));
        }

        #endregion

        #region Methods

        /// <summary>
        /// Besides the wrapper passed in, every wrapper with the same Id in the category lists is
        /// disabled. Favourites hold their own wrappers, so they are reached only through this
        /// search.
        /// </summary>
        private void DisableItem(ItemWrapper item)
        {
            item.DisableItem();

            var matchingItems = _categoryItems.Where(x => x.Value != null)
                                                    .SelectMany(x => x.Value)
                                                        .Where(x => x.Id == item.Id);

            foreach (var currentItem in matchingItems)
            {
                currentItem.DisableItem();
            }
        }

        /// <summary>
        /// Mirror of DisableItem: enables the wrapper and every category-list wrapper sharing its
        /// Id, including the separate favourite wrappers.
        /// </summary>
        private void EnableItem(ItemWrapper item)
        {
            item.EnableItem();

            var matchingItems = _categoryItems.Where(x => x.Value != null)
                                                    .SelectMany(x => x.Value)
                                                        .Where(x => x.Id == item.Id);

            foreach (var currentItem in matchingItems)
            {
                currentItem.EnableItem();
            }
        }

        /// <summary>
        /// Runs Refresh through ExecuteBlocking from the base class, like the favourites reload in
        /// OnNavigatedTo.
        /// </summary>
        private Task OnRefresh()
        {
            return ExecuteBlocking(Refresh);
        }

        private async Task Refresh()
        {
            InitialStoreMenuData storeMenu = null;

            _orderType = StorageServices.OrderType;
            _categoryItems = new Dictionary<int, List<ItemWrapper>>();

            var cachedMenu = SessionServices.CachedMenu;
            // The menu is refetched when the store or order type changed, or when nothing is
            // cached. Example: same store with a switched order type forces a fetch. With both
            // unchanged, the cached menu and the session payment settings stored with it are
            // reused.
            _needToRefreshMenu = cachedMenu.Division != _divisionUuid || cachedMenu.OrderType != _orderType || cachedMenu.Menu == null;

            if (_needToRefreshMenu)
            {
                storeMenu = await StoreServices.StoreInitialMenu(_divisionUuid, (int)_orderType);

                // The shadow flag is written onto the fetched item data itself, so later refreshes
                // that reuse the cached menu keep it.
                foreach (var item in storeMenu.Items)
                {
                    item.ShowItemShadows = _showItemShadows;
                }

                // The fetched menu, its order type and division, and its store-wide payment and
                // discount settings are stored in the session. The cache check above reads them
                // back on the next Refresh.
                SessionServices.CachedMenu.Menu = storeMenu;
                SessionServices.CachedMenu.OrderType = _orderType;
                SessionServices.CachedMenu.Division = _divisionUuid;
                SessionServices.StoreAvailablePayments = storeMenu.Payments;
                SessionServices.Discounts = storeMenu.Discounts;
                SessionServices.GuestAllowCashPayment = storeMenu.GuestAllowCashPayment;
                SessionServices.AllowApplePay = storeMenu.AllowApplePayForMobile;
                SessionServices.AllowGooglePay = storeMenu.AllowGooglePayForMobile;
                SessionServices.ContactlessList = storeMenu.ContactlessList;
                SessionServices.AllowCreditCardForPickup = storeMenu.AllowCreditCardForPickup;
                SessionServices.AllowCreditCardForDelivery = storeMenu.AllowCreditCardForDelivery;
                SessionServices.AllowCashForPickup = storeMenu.AllowCashForPickup;
                SessionServices.AllowCashForDelivery = storeMenu.AllowCashForDelivery;
            }
            else
            {
                storeMenu = SessionServices.CachedMenu.Menu;
            }

            _templates = storeMenu.Templates;
            // One wrapper per item, shared by the search list and every category list, so enable
            // or disable changes show wherever the item is listed.
            _items = storeMenu.Items.Select(x => new ItemWrapper(x)).ToList();
            // Search availability comes from the menu, whether it is cached or freshly fetched.
            MobileAllowSearch = storeMenu.MobileAllowSearch;

            // Header visibility is kept in a field here and announced through ShowHeader at the
            // end of Refresh.
            SetHeaderImages(storeMenu);

            // If we need to preselect some category, initial data should contain "top" template
            if (storeMenu.InitialTemplateId != -1)
            {
                // With a top template, its options become the categories; otherwise every template
                // becomes a category.
                SetTemplatesMenu(storeMenu);
            }
            else
            {
                SetCategoriesMenu(storeMenu);
            }

            // Order matters here. Specials and then favourites are inserted at index 0 after the
            // base categories exist, so favourites end up first, and SetInitialCategory relies on
            // that layout.
            SetDailySpecials(storeMenu);
            // Needs _items and _templates from above and builds a list for every template,
            // including nested ones reached only by drilling in.
            BuildCategoryItems();

            await ExecuteBlocking(SetFavoriteItems);

            // Runs after favourites are inserted, so it can see whether index 0 is the favourites
            // category.
            SetInitialCategory();

            await UpdateOutOfStockItems();

            // Skips cart validation once after a repeat order, then clears the flag.
            if (!_fromRepeatOrder)
            {
                await DeepValidationCart();
            }
            else
            {
                _fromRepeatOrder = false;
            }

            // Categories was replaced through its field and the other three are computed or
            // field-backed, so their notifications are raised here once everything is built.
            RaisePropertyChanged(nameof(Categories));
            RaisePropertyChanged(nameof(CategoryItems));
            RaisePropertyChanged(nameof(Items));
            RaisePropertyChanged(nameof(ShowHeader));
        }

        private void SetInitialCategory()
        {
            // Picks index 1 when favourites occupy index 0, so the menu opens on daily specials or
            // the first real category; otherwise it picks index 0. This needs at least one
            // category, or two when favourites are present.
            var initialOrderType = _categories[0].IsFavoriteCategory ? 1 : 0;
            _categories[initialOrderType].IsSelected = true;
            SelectedCategory = _categories[initialOrderType];
        }

        /// <summary>
        /// A template option becomes a placeholder wrapper whose Id is the nested template's id,
        /// which lets CategoryItems find that nested list when it is opened. Item options reuse the
        /// shared wrappers, and item ids missing from the menu are dropped.
        /// </summary>
        private void BuildCategoryItems()
        {
            foreach (var category in _templates)
            {
                var categoryItems = new List<ItemWrapper>();

                foreach (var option in category.Options)
                {
                    ItemWrapper item = null;

                    if (option.IsTemplate)
                    {
                        item = new ItemWrapper(new ItemData()
                        {
                            IsTemplate = true,
                            Name = option.Name,
                            ImageUrl = option.ImageUrl,
                            Id = option.TemplateId,
                            Description = "Click to browse",
                            ShowItemShadows = _showItemShadows
                        });
                    }
                    else
                    {
                        item = _items.FirstOrDefault(x => x.Id == option.ItemId);
                    }

                    if (item != null)
                    {
                        categoryItems.Add(item);
                    }
                }

                _categoryItems.Add(category.Id, categoryItems);
            }
        }

        private async Task SetFavoriteItems()
        {
            // Runs only for signed-in users. Favourites are fetched when the menu was just fetched
            // or none are cached, and reused otherwise.
            if (IsUserSigned())
            {
                if (_needToRefreshMenu || SessionServices.CachedMenu.FavoriteItems == null)
                {
                    _userFavorites = await AccountServices.GetFavoriteItems(StorageServices.UserGuid);
                    SessionServices.CachedMenu.FavoriteItems = _userFavorites;
                }
                else
                {
                    _userFavorites = SessionServices.CachedMenu.FavoriteItems;
                }

                // Cleared whichever list is used, so a later return to the menu does not add the
                // favourites category a second time.
                SessionServices.RefreshFavoriteItems = false;

                // A null or empty favourites list adds no category and no list.
                if (_userFavorites != null && _userFavorites.Count > 0)
                {
                    var code = new CategoryData()
                    {
                        Id = _favoriteId,
                        Name = "Favorite Items",
                        IsFavoriteCategory = true,
                        ImageUrl = SessionServices.CachedMenu.Menu.FavoritesImageUrl,
                        ShowCategoryShadows = _showCategoryShadows
                    };

                    // Inserted at index 0, ahead of the daily specials that SetDailySpecials added
                    // earlier.
                    Categories.Insert(0, new CategoryFilter(code));

                    // Each favourite becomes a fresh item carrying its OrderItemId, which makes
                    // OnSelectItem load the saved configuration. These wrappers are separate from
                    // _items.
                    var favoriteItems = _userFavorites.Select(x => new ItemData()
                    {
                        Name = x.Name,
                        ImageUrl = x.ImageUrl,
                        Id = x.Id,
                        Description = x.Description,
                        Sizes = x.Sizes,
                        ShowItemShadows = _showItemShadows,
                        Badge = "YOUR WAY",
                        CalorieText = x.CalorieText,
                        OrderItemId = x.OrderItemId
                    });

                    var categoryItems = new List<ItemWrapper>();

                    foreach (var item in favoriteItems)
                    {
                            categoryItems.Add(new ItemWrapper(item));
                    }

                    _categoryItems.Add(_favoriteId, categoryItems);
                }
            }
        }

        private void SetHeaderImages(InitialStoreMenuData storeMenu)
        {
            // An empty header list leaves the previous banners in place, while _showHeader turns
            // false.
            if (storeMenu.HeaderItems.Count > 0)
                BannerImages = storeMenu.HeaderItems;

            _showHeader = storeMenu.HeaderItems.Count > 0;

            EventAggregator.GetEvent<UpdateHeaderItemsEvent>().Publish(_showHeader);
        }

        private void SetTemplatesMenu(InitialStoreMenuData storeMenu)
        {
            // Each option of the top template becomes a category keyed by the template it points
            // to, taking message and banners from that template when it exists. A missing top
            // template leaves the category list empty.
            var topTemplate = storeMenu.Templates.Where(x => x.Id == storeMenu.InitialTemplateId).FirstOrDefault();
            var categoryData = new List<CategoryFilter>();

            if (topTemplate != null)
            {
                foreach (var option in topTemplate.Options)
                {
                    var category = storeMenu.Templates.FirstOrDefault(x => x.Id == option.TemplateId);

                    var data = new CategoryData()
                    {
                        Id = option.TemplateId,
                        Name = option.Name,
                        ImageUrl = option.ImageUrl,
                        ShowCategoryShadows = ShowCategoryShadows,
                        Message = category?.Message,
                        BannerMedium = category?.BannerMedium,
                        BannerVertical = category?.BannerVertical
                    };

                    categoryData.Add(new CategoryFilter(data));
                }
            }

            _categories = new ObservableCollection<CategoryFilter>(categoryData);
        }

        private void SetCategoriesMenu(InitialStoreMenuData storeMenu)
        {
            // Every template becomes a category with its own id, message and banners.
            var categories = storeMenu.Templates;

            var categoryData = new List<CategoryFilter>();

            foreach (var option in categories)
            {
                var data = new CategoryData()
                {
                    Id = option.Id,
                    Name = option.Name,
                    ImageUrl = option.ImageUrl,
                    ShowCategoryShadows = _showCategoryShadows,
                    Message = option.Message,
                    BannerMedium= option.BannerMedium,
                    BannerVertical = option.BannerVertical
                };

                categoryData.Add(new CategoryFilter(data));
            }

            _categories = new ObservableCollection<CategoryFilter>(categoryData);
        }

        private void SetDailySpecials(InitialStoreMenuData storeMenu)
        {
            if (storeMenu.SpecialsTemplateId != -1)
            {
                // The specials category is inserted at index 0, and favourites may later be
                // inserted in front of it.
                var code = new CategoryData()
                {
                    Id = _dailySpecialId,
                    Name = "Daily Specials",
                    ImageUrl = "loading_placeholder.png",
                    ShowCategoryShadows = _showCategoryShadows
                };

                Categories.Insert(0, new CategoryFilter(code));

                var categoryItems = new List<ItemWrapper>();
                // A missing specials template still registers an empty list under -2.
                var template = _templates.FirstOrDefault(x => x.Id == storeMenu.SpecialsTemplateId);

                if (template != null)
                {
                    foreach (var option in template.Options)
                    {
                        ItemWrapper item = null;

                        if (option.IsTemplate)
                        {
                            item = new ItemWrapper(new ItemData()
                            {
                                IsTemplate = true,
                                Name = option.Name,
                                ImageUrl = option.ImageUrl,
                                Id = option.TemplateId
                            });
                        }
                        else
                        {
                            item = _items.FirstOrDefault(x => x.Id == option.ItemId);
                        }

                        if (item != null)
                        {
                            // The flag is set on the shared wrapper, so the item looks the same in
                            // every list that holds it.
                            item.ShowItemShadows = _showItemShadows;
                            categoryItems.Add(item);
                        }
                    }
                }

                _categoryItems.Add(_dailySpecialId, categoryItems);
            }
        }

        #endregion

        #region Private methods

        private void OnSelectCategory(object param)
        {
            // A null or non-CategoryFilter parameter is ignored, for example a banner whose
            // category was not found. Choosing a category directly marks only that one selected
            // and wipes the breadcrumb history.
            if (param is CategoryFilter category)
            {
                foreach (var filter in _categories)
                {
                    filter.IsSelected = filter.Id == category.Id;
                }

                SelectedCategory = category;

                RaisePropertyChanged(nameof(CategoryItems));

                HasPreviousCategory = false;
                PreviousCategory = string.Empty;
                _previousCategories.Clear();
            }
        }

        private void OnBackCategory()
        {
            // Pops the last stacked category and shows it; the new top becomes the breadcrumb.
            // Example: A then B then C gives stack [A, B] with C shown. Back shows B and leaves
            // [A] with "A" as the breadcrumb; another Back shows A with no breadcrumb.
            if (_previousCategories.Count > 0)
            {
                var pastCategory = _previousCategories.Last();
                SelectedCategory = pastCategory;
                _previousCategories.Remove(pastCategory);

                var backCategory = _previousCategories.LastOrDefault();

                RaisePropertyChanged(nameof(CategoryItems));

                HasPreviousCategory = backCategory != null;
                PreviousCategory = backCategory != null ? backCategory.Name : string.Empty;
            }
        }

        private async Task OnSelectItem(object param)
        {
            // Guards against re-entry while an earlier selection is still awaiting. Each path
            // below that sets IsBusy clears it before leaving.
            if(IsBusy)
            {
                return;
            }

            if (param is ItemWrapper item)
            {
                IsBusy = true;

                if (item.IsTemplate)
                {
                    var templates = _templates;
                    // The message comes from the first template with an option whose ItemId equals
                    // this wrapper's Id, or is null when there is none.
                    var currentTemplate = templates?.FirstOrDefault(x => x.Options.Any(y => y.ItemId == item.Id));
                    var message = currentTemplate != null ? currentTemplate.Message : null;

                    // A transient filter carrying the template id, which CategoryItems resolves
                    // through _categoryItems. The current category is pushed first so Back can
                    // return to it.
                    var newTemplate = new CategoryFilter(new CategoryData() { Name = item.Name, Id = item.Id, Message = message });
                    _previousCategories.Add(SelectedCategory);
                    PreviousCategory = SelectedCategory.Name;
                    HasPreviousCategory = true;
                    SelectedCategory = newTemplate;

                    RaisePropertyChanged(nameof(CategoryItems));
                }
                else
                {
                    LoadingIndicator.Show();

                    // Stock is refreshed just before the check, so the decision uses current data.
                    // The size rule is the same as in UpdateMenuOutOfStock, without the
                    // unconfigurable check.
                    await UpdateOutOfStockItems();

                    var outOfStockItem = SessionServices.OutOfStockItems.Where(x => x.Id == item.Id);

                    if (outOfStockItem.Count() == 0 || item.Sizes.Any(x => !outOfStockItem.Any(y => y.UnitId == x.SizeId)))
                    {
                        var parameters = new NavigationParameters();
                        parameters.Add("ItemId", item.Id);
                        parameters.Add("FromCategories", true);
                        parameters.Add("StoreGuid", _divisionUuid);

                        // A nonzero OrderItemId marks a favourite; its saved configuration is
                        // fetched and passed on. A failed fetch hides the indicator and returns
                        // without navigating.
                        if (item.OrderItemId != 0)
                        {
                            var favoriteResult = await ExecuteBackground(AccountServices.GetFavoriteItem, StorageServices.UserGuid, item.OrderItemId, 0, _divisionUuid);
                            if (!favoriteResult.Succeeded)
                            {
                                await LoadingIndicator.Hide();
                                IsBusy = false;
                                return;
                            }

                            parameters.Add("OrderItem", favoriteResult.Result);
                        }

                        await NavigationService.NavigateAsync("NavigationPage/CustomizerViewModel", parameters, true);
                        await LoadingIndicator.Hide();
                    }
                    else
                    {
                        await LoadingIndicator.Hide();
                        await DialogServices.DisplayAlertAsync(string.Empty, "Item out of stock", DefaultErrorOkButton);
                    }
                }

                IsBusy = false;
            }
        }

        private async Task OnBanner(object param)
        {
            if (param is HeaderItemData header)
            {
                // Try select item
                if (header.ItemId != -1)
                {
                    // The three banner actions are independent, so one banner may open an item,
                    // switch category and apply a deal. An id not in the menu gives null, which
                    // OnSelectItem ignores.
                    var currentItem = _items.FirstOrDefault(x => x.Id == header.ItemId);
                    await OnSelectItem(currentItem);
                }

                // Try select category
                if (header.TemplateId != -1)
                {
                    var category = _categories.FirstOrDefault(x => x.Id == header.TemplateId);
                    OnSelectCategory(category);
                }

                // Try applying discount
                if (header.DiscountId != -1)
                {
                    var discount = SessionServices.Discounts.FirstOrDefault(x => x.Id == header.DiscountId);
                    var result = await ApplyDeal(discount, "");

                    // A wizard result opens the deal wizard; any other result shows its message in
                    // an alert.
                    if (result.Result == DiscountResultType.Wizard)
                    {
                        var parameters = new NavigationParameters();
                        parameters.Add("Deal", discount);

                        await NavigationService.NavigateAsync("DealWizardViewModel", parameters);
                    }
                    else
                    {
                        await DialogServices.DisplayAlertAsync(string.Empty, result.Message, DefaultErrorOkButton);
                    }
                }
            }
        }

        private async Task PreselectTemplate(ItemWrapper template)
        {
            // Opens a nested template as if the user had drilled down to it, rebuilding the
            // breadcrumb stack on the way.
            var templates = new List<TemplateData>();

            var currentTemplate = _templates.FirstOrDefault(x => x.Id == template.Id);
            templates.Insert(0, currentTemplate);

            TemplateData connectedTemplate = null;
            var selectedItemId = template.Id;

            do
            {
                // Walks upward by finding the template that lists the current id as a nested
                // option and prepending it. The list ends up running from the outermost template
                // down to the target.
                connectedTemplate = _templates.FirstOrDefault(x => x.Options.Any(y => y.TemplateId == selectedItemId));

                if (connectedTemplate != null)
                {
                    templates.Insert(0, connectedTemplate);
                    selectedItemId = connectedTemplate.Id;
                }
            }
            while (connectedTemplate != null);

            // Drops the outermost entry. Example: R lists C and C lists target T, so [R, C, T]
            // becomes [C, T]. A target with no parent empties the list, and nothing changes.
            templates.Remove(templates[0]);

            if (templates.Count > 0)
            {
                var category = Categories.FirstOrDefault(x => x.Id == templates[0].Id);

                if (category != null)
                {
                    // Selects the first level as a category, which also clears any earlier
                    // breadcrumbs.
                    OnSelectCategory(category);

                    templates.Remove(templates[0]);

                    // Each deeper level is opened through OnSelectItem on its placeholder wrapper,
                    // stacking breadcrumbs like a manual drill-down. With [C, T], C is selected
                    // and then T is opened with "C" as the previous category.
                    foreach (var item in templates)
                    {
                        var itemToSelect = _categoryItems.Values.SelectMany(x => x).FirstOrDefault(x => x.Id == item.Id);
                        await OnSelectItem(itemToSelect);
                    }

                    ScrollToCategoryCommand?.Execute(category);
                }
                else
                {
                    // When the first level is not in the category strip, the target is shown
                    // directly with an empty history.
                    var newTemplate = new CategoryFilter(new CategoryData() { Name = template.Name, Id = currentTemplate.Id, Message = currentTemplate.Message });
                    _previousCategories.Clear();
                    PreviousCategory = string.Empty;
                    HasPreviousCategory = false;
                    SelectedCategory = newTemplate;

                    RaisePropertyChanged(nameof(CategoryItems));
                }

                ScrollItemsToTopCommand?.Execute(null);
            }
        }

        private async Task OnDeals()
        {
            await NavigationService.NavigateAsync("DealsViewModel");
        }

        private async Task OnShowVerticalBanner(object param)
        {
            // Only a non-empty string opens the vertical banner popup.
            if (param is string url && !string.IsNullOrEmpty(url))
            {
                await PopupNavigation.Instance.PushAsync(new VerticalBannerPopup(url));
            }
        }

        private void KeyboardHeightChanged(object sender, double height)
        {
            // The bottom margin follows the reported keyboard height.
            KeyboardMargin = new Thickness(0, 0, 0, height);
        }

        #endregion
    }
}
