/*
 * Drives the item customizer page. It loads an item from the store service, wraps it in a
 * CustomizableItem and may prefill it from a cart item being edited or from a previous order. On
 * add it validates the item, offers a modifier up-sell, sets taxes and then updates the cart or
 * returns the item to a deal. An item with shortcut items is configured over a chain of customizer
 * pages; each page pushes the next one with the shared parent cart item and appends its own cart
 * item to the parent's ShortcutItems. When the chain ends, every page in it is popped at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Orders.Api.Data;
using Orders.Views;
using Prism.Navigation;
using Shared;
using UXDivers.Grial;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Orders.ViewModels
{
    public class CustomizerViewModel : ItemViewModelBase
    {
        private bool _isShortcutItem;
        private int _structureId;
        private int _sectionIndex;
        /// <summary>
        /// Deal section that the item is checked against; it falls back to _sectionIndex when none
        /// is passed.
        /// </summary>
        private int _itemSectionIndex;
        private string _mainItemName;
        private bool _isDealCart;
        private int _seatId;
        private int _itemId;
        private string _storeGuid;

        private CustomizableItem _item;
        private CartItem _editingItem;
        private DiscountData _deal;
        private OrderItemData _orderItem;
        private UpsellSource _upsellSource;

        public CustomizerViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            AddToCartCommand = new XCommand(OnAddToCart);
            ConfigureAttributesCommand = new XCommand(OnConfigureAttributes);
            CloseCommand = new XCommand(OnClose);
        }

        public ICommand AddToCartCommand { get; }
        public ICommand ConfigureAttributesCommand { get; }
        public ICommand CloseCommand { get; }

        public CustomizableItem Item
        {
            get => _item;
            set => SetProperty(ref _item, value);
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            var mode = parameters.GetNavigationMode();

            if (mode == NavigationMode.Back) //back pressed or pop(), preventing shortcut item be kept in the customiser
            {
                // Undoes this page's own append to the parent's ShortcutItems from OnAddToCart, so
                // pressing add again does not leave two copies.
                if (Item.PreviousConfigurator != null && Item.PreviousConfigurator.ShortcutItems.Any())
                {
                    Item.PreviousConfigurator.ShortcutItems.RemoveAt(Item.PreviousConfigurator.ShortcutItems.Count - 1);
                }
            }
            else
            {
                // Group visibility is applied once, 5 ms later on the UI timer; returning false
                // stops the timer from repeating.
                Device.StartTimer(TimeSpan.FromMilliseconds(5), () =>
                {
                    Item?.SetGroupVisibility();
                    return false;
                });
                await LoadingIndicator.Hide();
            }
        }

        protected override async Task OnInitializeAsync(INavigationParameters parameters)
        {
            // Keys read with TryGetValue are optional, and a missing key leaves the field at its
            // default. For example, without IsShortcutItem the page loads the whole item through
            // GetItem.
            parameters.TryGetValue("IsShortcutItem", out _isShortcutItem);
            parameters.TryGetValue("StructureId", out _structureId);
            parameters.TryGetValue("Configurator", out CartItem previousConfiguration);
            parameters.TryGetValue("ShortcutItems", out List<LinkedItem> previousShortcutItems);
            parameters.TryGetValue("MainItemName", out _mainItemName);
            parameters.TryGetValue("UpsellSource", out _upsellSource);

            parameters.TryGetValue("IsDealCart", out _isDealCart);
            parameters.TryGetValue("SectionIndex", out _sectionIndex);
            parameters.TryGetValue("Deal", out _deal);
            // With SectionIndex 2 and no ItemSectionIndex, the deal check in OnAddToCart uses
            // section 2.
            if (parameters.TryGetValue("ItemSectionIndex", out int itemSectionIndex))
            {
                _itemSectionIndex = itemSectionIndex;
            }
            else
            {
                _itemSectionIndex = _sectionIndex;
            }

            _itemId = parameters.GetValue<int>("ItemId");
            _storeGuid = StorageServices.LatestStore?.LocationGuid;

            // Shortcut pages use the main item's name as their title, so the whole chain reads as
            // one item.
            Title = _isShortcutItem ? _mainItemName : "Customize";

            ItemData itemData;

            // Shortcut pages fetch the linked item for the given structure id; the main page
            // fetches the item itself.
            if (_isShortcutItem)
            {
                itemData = await StoreServices.GetLinkedItem(_storeGuid, -1, (int)StorageServices.OrderType, _itemId, _structureId);
            }
            else
            {
                itemData = await StoreServices.GetItem(_storeGuid, -1, (int)StorageServices.OrderType, _itemId);
            }

            // The item is shown once it is configured: the size selector takes only the first size
            // it is given from the view model (its own selection replaces the binding).
            var item = new CustomizableItem(itemData,
                                            SessionServices.OutOfStockItems,
                                            previousConfiguration,
                                            previousShortcutItems,
                                            _deal,
                                            _sectionIndex);

            // An edited cart item replaces the configuration only when it belongs to this item,
            // either by the main item id or by one of its shortcut item ids. ClearConfigurator
            // runs before the configuration is populated.
            if (parameters.TryGetValue("EditingItem", out _editingItem))
            {
                if(_editingItem != null && (_editingItem.ItemId == item.Id || _editingItem.ShortcutItems.Any(x => x.ItemId == item.ShortcutId)))
                {
                    item.ClearConfigurator();
                    item.PopulateConfigurator(_editingItem);
                }
            }

            // The previous order item is applied after the edited item, so if both are passed, the
            // order item's configuration is the one that remains.
            if (parameters.TryGetValue("OrderItem", out _orderItem))
            {
                if(_orderItem != null)
                {
                    item.ClearConfigurator();
                    item.PopulatePreOrder(_orderItem);
                }
            }

            Item = item;
        }

        /// <summary>
        /// Only options that report attributes open the dialog, and the option changes only when
        /// the dialog result reports success.
        /// </summary>
        private async Task OnConfigureAttributes(object param)
        {
            if (param is OptionBase option && option.HasAttributes)
            {
                var r = await new AttributesDialog().Configure(option);
                if (r.Successed)
                {
                    option.UpdateAttributes(r);
                }
            }
        }

        /// <summary>
        /// Offers at most one modifier up-sell before the item becomes a cart item. If there is no
        /// candidate, no matching option, or no price for the selected size, the method returns
        /// without asking.
        /// </summary>
        private async Task EvaluateItemUpSell()
        {
             //ensure the customizer can apply upsell
            if (_editingItem == null && !Item.IsDeal)
            {
                var upsellCandidate = UpsellHelper.GetModifierUpSell(SessionServices.CachedMenu.Menu.GetItemsUpSell(), Item);
                if (upsellCandidate == null)
                {
                    return;
                }

                var option = Item.GetOption(upsellCandidate.ChildIdTo);
                if (option == null)
                {
                    return;
                }

                // The price comes from the option's size entry whose unit of measure matches the
                // item's selected size.
                var size = option.Sizes.FirstOrDefault(x => x.UnitOfMeasureId == Item.SelectedSize.Id);
                if (size == null)
                {
                    return;
                }

                // For example, an AddPrice of 0.50 with a candidate Quantity of 2 shows an up-sell
                // price of 1.00.
                var upsellPrice = size.AddPrice * (decimal)upsellCandidate.Quantity;

                var accepted = await new ItemUpSellDialog().AskUpSell(Item.Name, Item.ImageUrl, option.Name, upsellPrice);
                if (accepted)
                {
                    // Accepting changes the option before CreateCartItem runs in OnAddToCart, so
                    // the new cart item includes the up-sell.
                    option.SelectOptionByUpsell(upsellCandidate.Quantity);
                }
            }
        }

        private async Task OnAddToCart()
        {
            if (Item.IsConfigurationValid())
            {
                await EvaluateItemUpSell();

                var cartItem = Item.CreateCartItem(_editingItem, _upsellSource);

                // Only the main item of a deal is checked against its section, and shortcut pages
                // skip the check. A failed check keeps the user on this page with nothing added.
                if (Item.IsDeal && !_isShortcutItem && !DiscountHandler.ItemApplySection(_deal, _deal.Sections[_itemSectionIndex], cartItem))
                {
                    await DialogServices.DisplayAlertAsync(string.Empty,
                                                           "The current customization is not valid for this deal",
                                                           DefaultErrorOkButton);
                    return;
                }

                // Delivery orders take their taxes from the delivery address; every other order
                // type takes them from the cached menu.
                var taxes = StorageServices.OrderType == OrderType.Delivery 
                            ? StorageServices.DeliveryAddress.Taxes 
                            : SessionServices.CachedMenu.Menu.Taxes;

                cartItem.SetTaxes(taxes);

                // The parent is the main item's cart item carried along the shortcut chain. On the
                // first page it is this page's own cart item; later pages append theirs to its
                // ShortcutItems.
                var parentCartItem = Item.PreviousConfigurator;

                if (parentCartItem == null)
                {
                    parentCartItem = cartItem;
                }
                else
                {
                    if (parentCartItem.ShortcutItems == null)
                    {
                        parentCartItem.ShortcutItems = new List<CartItem>();
                    }
                    parentCartItem.ShortcutItems.Add(cartItem);
                }

                // Another shortcut item remains, so the next customizer page receives everything
                // it needs to continue the chain, including the parent and the first page's item
                // name for its title.
                if (Item.HasShortcutItem)
                {
                    var p = new NavigationParameters
                    {
                        { "ItemId", _itemId },
                        { "StructureId", Item.NextShortcutItem.StructureId },
                        { "IsShortcutItem", true },
                        { "ShortcutItems", Item.CurrentShortcutItems.ToList() },
                        { "Configurator", parentCartItem },
                        { "EditingItem", _editingItem },
                        { "MainItemName", string.IsNullOrEmpty(_mainItemName) ? Item.Name : _mainItemName },
                        { "IsDealCart", _isDealCart },
                        { "SectionIndex", _sectionIndex },
                        { "ItemSectionIndex", _itemSectionIndex },
                        { "Deal", _deal },
                        { "StoreGuid", _storeGuid },
                        { "OrderItem", _orderItem},
                    };

                    await NavigationService.NavigateAsync(nameof(CustomizerViewModel), p);
                }
                else
                {
                    var p = new NavigationParameters
                    {
                        { "RefreshCart", true }
                    };

                    // One "../" is added per page in the chain, counting the main page and each
                    // shortcut page. For example, two shortcut items give "../../../", which
                    // returns to the page that opened the customizer.
                    var count = parentCartItem.ShortcutItems.Count + 1;
                    var path = string.Empty;
                    for (int i = 0; i < count; i++)
                    {
                        path += "../";
                    }

                    // When editing, the stored sub-item GUIDs are kept and only grown or trimmed
                    // at the end to match the quantity. For example, 3 stored GUIDs with a
                    // quantity of 5 gain two new ones; with a quantity of 1 the last two are
                    // removed.
                    if (_editingItem != null)
                    {
                        var subItems      = _editingItem.SubItemsGuid;
                        var storedCount   = subItems.Count;
                        var currentCount  = parentCartItem.Quantity;
                        var differenceCount = currentCount - storedCount;

                        if (differenceCount > 0)
                        {
                            for (var i = 0; i < differenceCount; i++)
                            {
                                subItems.Add(Guid.NewGuid());
                            }
                        }
                        else if(differenceCount < 0)
                        {
                            for (var i = 1; i <= Math.Abs(differenceCount); i++)
                            {
                                var lastElement = subItems.Count - 1;

                                subItems.RemoveAt(lastElement);
                            }
                        }

                        parentCartItem.SubItemsGuid = subItems;
                    }
                    else
                    {
                        // A new item has its GUIDs generated by the cart item itself.
                        parentCartItem.SetSubItemsGuid();
                    }


                    // In a deal cart the item is not added to the cart here; it is passed back to
                    // the deal page as ItemAdded or ItemEdited.
                    if (_isDealCart)
                    {
                        var dealParameters = new NavigationParameters();
                        
                        if (_editingItem == null)
                        {
                            dealParameters.Add("ItemAdded", parentCartItem);
                        }
                        else
                        {
                            dealParameters.Add("ItemEdited", parentCartItem);

                        }
                        
                        await NavigationService.NavigateAsync(path, dealParameters, true, true);
                    }
                    else
                    {
                        // Outside a deal, the cart is changed through the base class helpers,
                        // which re-evaluate discounts; only adding, not editing, vibrates the
                        // device.
                        if (_editingItem == null)
                        {
                            Vibration.Vibrate();
                            AddItemCart(parentCartItem);
                        }
                        else
                        {
                            EditItemCart(parentCartItem);
                        }

                        await NavigationService.NavigateAsync(path, p, true, true);
                    }
                }
            }
            else
            {
                // The first group (or size) still to be completed is named and opened.
                Item.OnShowInvalidGroup();
                await DialogServices.DisplayAlertAsync("Action Required", Item.NextInvalidGroup, DefaultErrorOkButton);
            }
        }

        private async void OnClose()
        {
            await NavigationService.GoBackAsync();
        }
    }
}
