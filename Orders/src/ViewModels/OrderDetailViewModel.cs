/*
 * Backs the cart screen: it shows the stored cart's items, discount, tax, delivery fee, promo
 * codes, rewards and upsell suggestions, and routes the user to item editing, deals, upsell
 * choices or payment. UpdateCartItems is the central refresh: it reads StorageServices.Cart,
 * recomputes the totals, reorders the items and reloads the promo codes. Most command handlers
 * change the cart and then call UpdateCartStatus and UpdateCartItems in that order. Checkout first
 * checks the delivery minimum, then may show a cart upsell modal before payment. When that modal
 * returns by back navigation, a GoToCheckout or SelectedCartUpSell parameter resumes the flow.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Orders.Api.Data;
using Orders.Views;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Shared;
using UXDivers.Grial;
using Xamarin.Forms;

namespace Orders.ViewModels
{
	/// <summary>
	/// View model for the cart page, created with the PageMessage.Cart message for the shared base
	/// class.
	/// </summary>
	public class OrderDetailViewModel : OrdersViewModelBase
	{
		private bool _rewardsLoaded;
    private IEnumerable<CartItem> _cartItems;
    private ObservableCollection<string> _promoCodes;
    private decimal _deliveryFee;
    private decimal _salesTax;
    private decimal _discountAmount;
    private ObservableCollection<ItemWrapper> _upSellItems;
		private List<RewardData> _rewards;
    /// <summary>
    /// Slots built lazily by BuildCartUpSell, one per group of button upsells, and passed to
    /// CartUpSellViewModel.
    /// </summary>
    private List<ItemWrapper> _cartUpSellSlots;
    /// <summary>
    /// Keeps BuildCartUpSell from running again on this instance; it is set even when the menu has
    /// no button upsells, so an empty menu is not re-read.
    /// </summary>
    private bool _cartUpSellCreated;

      public OrderDetailViewModel(INavigationService navigationService, IEventAggregator eventAggregator)
      :base(navigationService, eventAggregator, PageMessage.Cart)
    {
      PromoCodes = new ObservableCollection<string>();
      EditItemCommand = new XCommand(OnEditItem);
      RemoveItemCommand = new XCommand(OnRemoveItem);
      AddPromoCodeCommand = new XCommand(OnAddPromoCode);
      ClearCartCommand = new XCommand(OnClearCart);
      RemoveDealCommand = new XCommand(OnRemoveDeal);
			// Both the bound command and the back-navigation path in OnNavigatedTo report the
			// selection as a CartUpSell source.
			SelectUpSellItemCommand = new XCommand(prm=>OnSelectUpSellItem(prm, UpsellSource.CartUpSell));
      DealsCommand = new XCommand(OnDeals);
			RedeemRewardCommand = new XCommand(OnRedeemReward);
    }

    public ICommand RemoveItemCommand { get; }

    public ICommand EditItemCommand { get; }

    public ICommand AddItemsCommand { get; }

    public ICommand AddPromoCodeCommand { get; }

    public ICommand ClearCartCommand { get; }

    public ICommand RemoveDealCommand { get; }

    public ICommand SelectUpSellItemCommand { get; }

    public ICommand DealsCommand { get; }

    /// <summary>
    /// The only command with a setter; OnNavigatedFrom runs it only when something has assigned it.
    /// </summary>
    public ICommand CloseCardCommand { get; set; }

		public ICommand RedeemRewardCommand { get; }

    public IEnumerable<CartItem> CartItems
    {
      get => _cartItems;
      set => SetProperty(ref _cartItems, value);
    }

    public ObservableCollection<string> PromoCodes
    {
      get => _promoCodes;
      set => SetProperty(ref _promoCodes, value);
    }

    public decimal DeliveryFee
    {
      get => _deliveryFee;
      set => SetProperty(ref _deliveryFee, value);
    }

    public decimal SalesTax
    {
      get => _salesTax;
      set => SetProperty(ref _salesTax, value);
    }

    public decimal DiscountAmount
    {
      get => _discountAmount;
      set => SetProperty(ref _discountAmount, value);
    }

    public ObservableCollection<ItemWrapper> UpSellItems
    {
      get => _upSellItems;
      set => SetProperty(ref _upSellItems, value);
    }

		public List<RewardData> Rewards
		{
			get => _rewards;
			set => SetProperty(ref _rewards, value);
		}
		/// <summary>
		/// Computed from Rewards, so LoadRewards raises its change notification by hand after
		/// replacing the list.
		/// </summary>
		public bool HasRewards => Rewards != null && Rewards.Count > 0;

    public bool HasUpSellItems => UpSellItems != null && UpSellItems.Count > 0;

    public bool HasPromoCodes => PromoCodes != null && PromoCodes.Count > 0;

		public bool IsTabletVersion => Device.Idiom == TargetIdiom.Tablet;

    /// <summary>
    /// Runs on every arrival at the page, and the cart is refreshed before any back-navigation
    /// handling, so checkout or an upsell choice continues against current totals.
    /// </summary>
    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
      VerifyDiscountSchedules();

      RemoveObsoleteItems();

      UpdateCartStatus();

      UpdateCartItems();

			if (parameters.GetNavigationMode() == NavigationMode.Back)
			{
				// Not awaited, so a slow rewards request does not hold up the checkout or upsell
				// handling below.
				LoadRewards().Forget();

				// Only the presence of the key matters; its value is never read.
				if (parameters.ContainsKey("GoToCheckout"))
				{
					await OnProceedOrder();
				}
				else
				{
					if (parameters.TryGetValue("SelectedCartUpSell", out ItemWrapper selectedItem))
					{
						await OnSelectUpSellItem(selectedItem, UpsellSource.CartUpSell);
					}
				}
			}
    }

    public override void OnNavigatedFrom(INavigationParameters parameters)
    {
	    CloseCardCommand?.Execute(null);
    }

    /// <summary>
    /// A deep cart validation runs only when FromRepeatOrder is present and true. The upsell strip
    /// is built last, after the totals are in place.
    /// </summary>
    protected override async Task OnInitializeAsync(INavigationParameters parameters)
    {
      if (parameters.TryGetValue("FromRepeatOrder", out bool fromRepeatOrder) && fromRepeatOrder)
      {
        await DeepValidationCart();
      }

			await LoadRewards();
			UpdateCartItems();
			await LoadSellUpItems();
    }

    protected override async Task OnProceedOrder()
    {
      // Example: a minimum of 20.00 with a subtotal of 14.50 gives amount 5.50, so the alert reads
      // "$5.50 short" and offers "Add $5.50". Cancelling stops checkout. Accepting sets a session
      // flag that UpdateCartItems reads to add DeliveryFeeIncrement to the fee.
      if (!ReachMinimumDeliveryAmount && !SessionServices.AdjustDeliveryFeeToReachMinimumDelivery)
      {
        decimal amount = MinimumDeliveryAmount - CartSubtotalPrice;
        bool result = await DialogServices.DisplayAlertAsync(string.Empty, $"Your order is ${amount:F2} short of meeting the delivery minimum. Please add additional menu items or click one of the buttons below to proceed", $"Add ${amount:F2}", "Cancel");
        if(!result)
          return;

        SessionServices.AdjustDeliveryFeeToReachMinimumDelivery = true;
      }

      // After the flag is set, later calls go straight to payment, including the call made when
      // the modal returns with GoToCheckout.
      if (!SessionServices.CartUpSellAsked)
      {
        if (!_cartUpSellCreated)
        {
          BuildCartUpSell();
        }

        if (_cartUpSellSlots != null && _cartUpSellSlots.Count > 0)
        {
          NavigationParameters parameters = new NavigationParameters {{"CartUpSells", _cartUpSellSlots}};

          await NavigationService.NavigateAsync("CartUpSellViewModel", parameters, useModalNavigation: true);
          // The flag is set after the modal navigation completes, and the method returns here, so
          // payment is reached only through a later call.
          SessionServices.CartUpSellAsked = true;

          return;
        }
      }
      await NavigationService.NavigateAsync(nameof(PaymentDetailViewModel));
    }

    /// <summary>
    /// An item stays enabled when it has no out-of-stock entries or when at least one of its sizes
    /// has none. It is disabled only when every size is out. Example: sizes S and M with an entry
    /// for S only leaves it enabled. Unconfigurable items are always disabled.
    /// </summary>
    protected override void UpdateMenuOutOfStock()
    {
      if (UpSellItems != null)
      {
        List<OutOfStockItemData> outOfStockItems = SessionServices.OutOfStockItems;
        foreach (ItemWrapper item in UpSellItems)
        {
          if (item.UnConfigurable)
          {
            item.DisableItem();
            continue;
          }

            IEnumerable<OutOfStockItemData> outOfStockItem = outOfStockItems.Where(x => x.Id == item.Id);
          if ((outOfStockItem.Count() == 0) || (item.Sizes.Any(x => !outOfStockItem.Any(y => y.UnitId == x.SizeId))))
          {
            item.EnableItem();
          }
          else
          {
            item.DisableItem();
          }
        }

        // The collection reference does not change, so the notification is raised explicitly to
        // make the bindings re-read the wrappers.
        RaisePropertyChanged(nameof(UpSellItems));
      }
    }

    private void BuildCartUpSell()
    {
      List<List<CartButtonUpSell>> cartButtonsUpSell = SessionServices.CachedMenu.Menu.GetCartButtonsUpSell();

      if (cartButtonsUpSell.Count == 0)
      {
        _cartUpSellCreated = true;
        return;
      }

      List<ItemWrapper> slots = new List<ItemWrapper>();
      CartData cart = StorageServices.Cart;
      foreach (List<CartButtonUpSell> cartButtonUpSells in cartButtonsUpSell)
      {
        //Filter button upsell with menu items are not in the cart
        IEnumerable<CartButtonUpSell> cartUpSells = cartButtonUpSells.Where(x => x.Type == 2|| !cart.Items.Any(y=>y.ItemId == x.Id));
        if (cartUpSells != null)
        {
          ItemWrapper slot = BuildCartUpSell(cartUpSells);
          if (slot != null)
          {
            slots.Add(slot);
          }
        }
      }

      _cartUpSellSlots = slots;
      _cartUpSellCreated = true;
    }

    /// <summary>
    /// Returns the first entry that resolves and ignores the rest. Type 1 entries look up a menu
    /// item and are skipped when it is missing. Every other type is looked up as a template option
    /// by TemplateId. Returns null when nothing resolves, and the caller then drops the slot.
    /// </summary>
    private ItemWrapper BuildCartUpSell(IEnumerable<CartButtonUpSell> cartUpSells)
    {
      //Get the first item available, no need the other items
      foreach (CartButtonUpSell cartUpSell in cartUpSells)
      {
        if (cartUpSell.Type == 1)
        {
          ItemData item = SessionServices.CachedMenu.Menu.Items.FirstOrDefault(x => x.Id == cartUpSell.Id);
          if(item==null)
            continue;

          return new ItemWrapper(item);
        }

        OptionTemplateData option =
          SessionServices.CachedMenu.Menu.Templates.SelectMany(x => x.Options)
            .FirstOrDefault(x => x.TemplateId == cartUpSell.Id);
        if (option != null)
        {
          // A placeholder item flagged IsTemplate; OnSelectUpSellItem sends such items back with
          // PreselectTemplate instead of opening the customizer.
          return new ItemWrapper(new ItemData
          {
            IsTemplate = true,
            Name = option.Name,
            ImageUrl = option.ImageUrl,
            Id = option.TemplateId,
            Description = "Click to browse"
          });
        }
      }

      return null;
    }

		/// <summary>
		/// Runs only for a signed-in user. Rewards is replaced only by a successful, non-empty
		/// result, so a failure or an empty list leaves the previous value in place.
		/// </summary>
		private async Task LoadRewards()
		{
			if (IsUserSigned())
			{
				AsyncResult<List<RewardData>> response = await ExecuteBackground(AccountServices.GetRewards, StorageServices.UserGuid);
				if(response.Succeeded)
				{
					List<RewardData> rewards = response.Result;
					if (rewards != null && rewards.Count > 0)
					{
						Rewards = rewards;
						RaisePropertyChanged(nameof(HasRewards));
					}
				}
			}
		}

		private async Task OnEditItem(object param)
    {
      if (param is CartItem item)
      {
	      // Stock data is refreshed first. An item is blocked only when its own item and size pair
	      // is listed, unlike the any-size rule used for upsells.
	      await UpdateOutOfStockItems();
		    if (SessionServices.OutOfStockItems.Any(x => x.Id == item.ItemId && x.UnitId == item.SizeId))
		    {
			    await DialogServices.DisplayAlertAsync(string.Empty, "Item out of stock", DefaultErrorOkButton);
		    } else
		    {
			    NavigationParameters navParameters = new NavigationParameters
			    {
				    { "ItemId", item.ItemId},
				    { "EditingItem", item}
			    };

			    await NavigationService.NavigateAsync("NavigationPage/CustomizerViewModel", navParameters, useModalNavigation: true);
		    }
      }
    }

    private async Task OnRemoveItem(object param)
    {
      if (param is CartItem cartItem)
      {
	      RemoveItemCart(cartItem.Guid);

        // Removing the last item clears the payments recorded for the session and leaves the page,
        // since there is nothing to show.
        if (StorageServices.Cart.Items.Count() == 0)
        {
	        SessionServices.PaymentsUsed?.Clear();
	        await NavigationService.GoBackAsync();
        }
        else
        {
          UpdateCartStatus();
          UpdateCartItems();
        }
      }
    }

    private async Task OnAddPromoCode()
    {
      PromoCodeResult result = await new PromoCodeDialog().AddCode();
      if (result.Success)
      {
        // Codes are stored upper-cased.
        PromoCodes.Add(result.PromoCode.ToUpper());
        RaisePropertyChanged(nameof(PromoCodes));
        RaisePropertyChanged(nameof(HasPromoCodes));
        UpdateCartStatus();
      }

      // Runs even after a cancelled dialog. It rebuilds PromoCodes from the cart's applied codes,
      // so the code added above stays visible only if GetPromoCodesApplied includes it.
      UpdateCartItems();
    }

    private async Task OnClearCart()
    {
      StorageServices.ClearCart();
      SessionServices.PaymentsUsed?.Clear();
	    UpdateCartItems();
      await NavigationService.GoBackAsync();
    }

    private void OnRemoveDeal(object param)
    {
      if (param is AppliedDiscount discount)
      {
        RemoveDiscount(discount);
        UpdateCartStatus();
        UpdateCartItems();
      }
    }

    private async Task OnSelectUpSellItem(object param, UpsellSource upsellSource)
    {
      if (param is ItemWrapper item)
      {
        if (item.IsTemplate)
        {
          NavigationParameters parameters = new NavigationParameters { { "PreselectTemplate", item } };
          // A template choice goes back to the previous page with the template to preselect
          // instead of opening the customizer.
          await NavigationService.GoBackAsync(parameters, false, true);
        }
        else
        {
	        await UpdateOutOfStockItems();
	        IEnumerable<OutOfStockItemData> outOfStockItem =
		        SessionServices.OutOfStockItems.Where(x => x.Id == item.Id);
			  
		        // Same availability rule as UpdateMenuOutOfStock: the item is allowed when no
		        // entries match it or when any size lacks an entry.
		        if ((outOfStockItem.Count() == 0) ||
		            (item.Sizes.Any(x => !outOfStockItem.Any(y => y.UnitId == x.SizeId))))
		        {
			        NavigationParameters parameters = new NavigationParameters
			        {
				        {"ItemId", item.Id},
				        {"FromCategories", true},
				        {"UpsellSource", upsellSource}
			        };
			        // A non-zero OrderItemId means the wrapper comes from a saved order item, so
			        // its saved configuration is fetched and passed along. If the fetch fails,
			        // nothing opens.
			        if (item.OrderItemId != 0)
			        {
				        AsyncResult<OrderItemData> response = await ExecuteBackground(AccountServices.GetFavoriteItem, StorageServices.UserGuid, item.OrderItemId, 0, StorageServices.LatestStore.LocationGuid);
						if(!response.Succeeded)
							return;

				        parameters.Add("OrderItem", response.Result);
			        }

			        await NavigationService.NavigateAsync("NavigationPage/CustomizerViewModel", parameters, useModalNavigation: true);
		        }
		        else
		        {
			        await DialogServices.DisplayAlertAsync(string.Empty, "Item out of stock", DefaultErrorOkButton);
		        }
        }
      }
    }

    private void UpdateCartItems()
    {
      CartData cartData = StorageServices.Cart;
		  // An empty or missing cart shows no items and leaves the discount, tax and fee values as
		  // they were.
		  if (cartData != null && cartData.Items.Count() > 0)
		  {
			  foreach (CartItem item in cartData.Items)
			  {
				  item.DiscountsApplied = cartData.GetPlainAppliedDiscounts(item.Guid);
			  }

        DiscountAmount = cartData.GetDiscountAmount();

        SalesTax = cartData.GetRoundedTaxesOutPrice();
        // The fee is set only for delivery orders, so for other order types it keeps its last
        // value.
        if (StorageServices.OrderType == OrderType.Delivery)
        {
          SalesTax += DeliveryTaxes();

          DeliveryFee = DeliveryCharges();

          if (SessionServices.AdjustDeliveryFeeToReachMinimumDelivery)
          {
            DeliveryFee += DeliveryFeeIncrement;
          }
        }

        // Rounding happens after the delivery tax is added. Example: 1.234 plus 0.456 gives 1.690,
        // shown as 1.69.
        SalesTax = Math.Round(SalesTax, 2);

			  // Discounted items come first, fewest discounts first, and are then grouped by the
			  // Guid of their first discount so items sharing a deal sit together. Example: A with
			  // no deal, B with deal X, C with deal X and D with deal Y give B, C, D, A.
			  // DistinctBy keeps one entry per item Guid.
			  IEnumerable<CartItem> cartItems = cartData.Items
				  .OrderByDescending(x => x.DiscountsApplied.Count > 0)
				  .ThenBy(x=>x.DiscountsApplied.Count)
				  .GroupBy(
					  x => x.DiscountsApplied.FirstOrDefault()?.Guid,
					  (x, item) => item
				  )
				  .SelectMany(x => x)
				  .DistinctBy(x => x.Guid)
				  .ToList();

        CartItems = cartItems;
      }
      else
      {
        CartItems = new List<CartItem>();
      }

      List<string> promoCodes = cartData.GetPromoCodesApplied();
      PromoCodes = new ObservableCollection<string>(promoCodes);
      RaisePropertyChanged(nameof(HasPromoCodes));
    }

    private async Task LoadSellUpItems()
    {
      int upSellTemplateId = SessionServices.CachedMenu.Menu.UpSellTemplateId;
      // -1 marks a menu without an upsell template, and no strip is built.
      if (upSellTemplateId != -1)
      {
        TemplateData template = SessionServices.CachedMenu.Menu.Templates.FirstOrDefault(x => x.Id == upSellTemplateId);
        if (template != null)
        {
          List<ItemData> menuItems = SessionServices.CachedMenu.Menu.Items;

          BuildUpSells(template, menuItems);

          // Stock data is refreshed only after the wrappers exist, so they can be enabled or
          // disabled.
          await UpdateOutOfStockItems();
        }
      }
    }

    private void BuildUpSells(TemplateData template, List<ItemData> menuItems)
    {
      ObservableCollection<ItemWrapper> items = new ObservableCollection<ItemWrapper>();
      // Template options become browse placeholders. Item options whose item is missing from the
      // menu are dropped.
      foreach (OptionTemplateData option in template.Options)
      {
        ItemData item = null;
        if (option.IsTemplate)
        {
          item = new ItemData
          {
            IsTemplate = true,
            Name = option.Name,
            ImageUrl = option.ImageUrl,
            Id = option.TemplateId,
            Description = "Click to browse"
          };
        }
        else
        {
          item = menuItems.FirstOrDefault(x => x.Id == option.ItemId);
        }

        if (item != null)
        {
          items.Add(new ItemWrapper(item));
        }
      }

      UpSellItems = items;
      RaisePropertyChanged(nameof(HasUpSellItems));
    }

    private async Task OnDeals()
    {
      NavigationParameters parameters = new NavigationParameters { { "FromCart", true } };
      await NavigationService.NavigateAsync("DealsViewModel", parameters);
    }

		private async Task OnRedeemReward(object param)
		{
			if (param is RewardData reward)
			{
				AsyncResult<ResultObjectData<DiscountData>> response = await ExecuteBlocking(DiscountServices.GetDeal, StorageServices.LatestStore?.LocationGuid, (int)StorageServices.OrderType, reward.Code);
				// A non-empty message from the deal lookup means the code was refused. The message
				// is shown and nothing is applied.
				if(response != null && response.Succeeded && !string.IsNullOrEmpty(response.Result.Message))
				{
					await DialogServices.DisplayAlertAsync(string.Empty, response.Result.Message, DefaultErrorOkButton);
				}
				else if(response.Succeeded)
				{
					DiscountData discount = response.Result.Data;
					// An Id of 0 means the code matched no deal.
					if (discount.Id != 0)
					{
						DiscountResult discountResult = await ApplyDeal(discount);

						// Only a package deal that needs the wizard opens it. Inapplicable deals
						// just refresh the status. Any other outcome shows the message from
						// ApplyDeal.
						if (discountResult.Result== DiscountResultType.Wizard && discount.IsPackage)
						{
							NavigationParameters parameters = new NavigationParameters { { "Deal", discount }, { "FromCart", true } };
							await NavigationService.NavigateAsync("DealWizardViewModel", parameters, useModalNavigation: false);
						}
						else if(discountResult.Result == DiscountResultType.Inapplicable)
						{
							UpdateCartStatus();
						}
						else{
							await DialogServices.DisplayAlertAsync(string.Empty, discountResult.Message, DefaultErrorOkButton);
						}
						UpdateCartStatus();
						UpdateCartItems();
					}
					else
					{
						await DialogServices.DisplayAlertAsync(string.Empty, "The reward code supplied is not applicable or incorrect", DefaultErrorOkButton);
					}
				}
			}
		}
  }
}
