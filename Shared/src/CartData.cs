/*
 * Keeps a point-of-sale cart split into seats, each holding items and payments, and works out
 * discounts, taxes and totals over them. Discounts live in two stores: ActiveDiscounts holds the
 * discount objects, and AppliedDiscounts maps an item Guid to the amounts each discount takes off
 * that item. UpdateCart rebuilds AppliedDiscounts from ActiveDiscounts, one discount at a time and
 * highest rank first, then calls UpdateCartTotal. Any change to items, prices or discounts needs a
 * later UpdateCart or UpdateCartTotal for Total and TotalNoTaxes to match it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Shared
{
	public class CartData
	{
		public List<CartSeat> Seats { get; set; }
		public List<ActiveDiscount> ActiveDiscounts { get; }
		/// <summary>
		/// Filled by UpdateCart and StoreAppliedDiscount; UpdateCart clears it first, so entries
		/// added any other way last only until the next UpdateCart.
		/// </summary>
		public Dictionary<Guid, List<AppliedDiscount>> AppliedDiscounts { get; set; }
		/// <summary>
		/// Sums item quantities across every seat, so an item with quantity 3 counts as 3.
		/// </summary>
		public int Count => Seats.Sum(x => x.Items.Sum(y => y.Quantity));
		public decimal Total { get; set; }
		public decimal TotalNoTaxes { get; set; }
		public string Note { get; set; }
		public bool HasOrderNote => !String.IsNullOrEmpty(Note);

		/// <summary>
		/// Both properties recompute over all items on each read; the rounded form rounds each
		/// tax's summed amount, not each item's share.
		/// </summary>
		public List<SeatTaxData> Taxes => CalculateTaxesOutPrice(Items, false);
		public List<SeatTaxData> TaxesRounded => CalculateTaxesOutPrice(Items, true);

		[JsonIgnore]
		public IEnumerable<CartItem> Items => Seats?.SelectMany(x => x.Items);

		[JsonIgnore]
		public IEnumerable<CartPayment> Payments => Seats?.SelectMany(x => x.Payments);

		/// <summary>
		/// The parameterless constructor leaves the cart with no seats; Create adds the default
		/// "Guest" seat.
		/// </summary>
		public CartData()
		{
			ActiveDiscounts = new List<ActiveDiscount>();
			AppliedDiscounts = new Dictionary<Guid, List<AppliedDiscount>>();
			Seats = new List<CartSeat>();
		}

		public static CartData Create()
		{
			var cart = new CartData();
			cart.CreateDefaultSeat();
			return cart;
		}

		#region Items

		/// <summary>
		/// With Guid.Empty the item goes to the first seat; if no seat matches the id, the item is
		/// not added.
		/// </summary>
		public void AddItem(CartItem item, Guid seatId = default(Guid))
		{
			var seat = seatId != Guid.Empty ? Seats.FirstOrDefault(x => x.Id == seatId) : Seats.FirstOrDefault();
			seat?.Items.Add(item);
		}

		public void AddItems(List<CartItem> items, Guid seatId = default(Guid))
		{
			var seat = seatId != Guid.Empty ? Seats.FirstOrDefault(x => x.Id == seatId) : Seats.FirstOrDefault();
			seat?.Items.AddRange(items);
		}

		public void RemoveItem(Guid itemGuid)
		{
			var seat = Seats.FirstOrDefault(x => x.Items.Any(y => y.Guid == itemGuid));
			seat.Items.RemoveAll(x => x.Guid == itemGuid);
		}

		/// <summary>
		/// An item whose Guid is not in the cart is added to the first seat. A known item is
		/// replaced at the same index, keeping its place, and its UpdatedTime is set first.
		/// </summary>
		public void EditItem(CartItem item)
		{
			if (!Items.Any(x => x.Guid == item.Guid))
			{
				AddItem(item);
				return;
			}

			item.UpdatedTime = DateTime.Now;
			var seat = Seats.FirstOrDefault(x => x.Items.Any(y => y.Guid == item.Guid));
			var currentItem = seat.Items.FirstOrDefault(x => x.Guid == item.Guid);
			var currentItemIndex = seat.Items.IndexOf(currentItem);
			seat.Items[currentItemIndex] = item;
		}

		#endregion

		#region Seats

		public CartSeat CreateSeat(string name)
		{
			var seat = new CartSeat(name, false);
			Seats.Add(seat);
			return seat;
		}
		/// <summary>
		/// Discounts that point at items of the removed seat will find no item in UpdateCart and
		/// are skipped there.
		/// </summary>
		public void RemoveSeat(CartSeat seat)
		{
			Seats.RemoveAll(x => x.Id == seat.Id);
			UpdateCart();
		}

		public void RenameSeat(Guid id, string name)
		{
			var seat = Seats.FirstOrDefault(x => x.Id == id);
			if (seat != null)
			{
				seat.Name = name;
				// A renamed seat stops counting as the default seat.
				seat.IsDefault = false;
			}
		}

		#endregion


		/// <summary>
		/// Only the Guid of each passed item is used; the matching cart item is flagged, and
		/// unknown Guids are ignored.
		/// </summary>
		public void PlaceItems(IEnumerable<CartItem> items)
		{
			foreach (var item in items)
			{
				var cartItem = Seats.SelectMany(x => x.Items).FirstOrDefault(x => x.Guid == item.Guid);
				if (cartItem != null)
					cartItem.Placed = true;
			}
		}

		public void PlaceAllItems()
		{
			foreach (var item in Items)
			{
				item.Placed = true;
			}
		}

		public void SetNote(IEnumerable<CartItem> items, string note)
		{
			foreach (var item in items)
			{
				var cartItem = Seats.SelectMany(x => x.Items).FirstOrDefault(x => x.Guid == item.Guid);
				if (cartItem != null)
					cartItem.Note = note;
			}
		}

		/// <summary>
		/// Each item is taken out of its current seat and added to the end of the seat with the
		/// given id.
		/// </summary>
		public void TransferItemToSeat(IEnumerable<CartItem> items, Guid seatId)
		{
			foreach (var item in items)
			{
				var seat = Seats.FirstOrDefault(x => x.Items.Any(y => y.Guid == item.Guid));
				var toTransfer = seat.Items.FirstOrDefault(x => x.Guid == item.Guid);
				seat.Items.Remove(toTransfer);

				var seatToTransfer = Seats.FirstOrDefault(x => x.Id == seatId);
				seatToTransfer?.Items.Add(toTransfer);
			}
		}

		/// <summary>
		/// Totals are recomputed before UpdateCart so that GetCartDiscountsItems, which reads
		/// item.TotalPrice, sees the new quantity when discounts are reapplied.
		/// </summary>
		public void OverrideQuantity(IEnumerable<CartItem> items, int quantity)
		{
			foreach (var item in items)
			{
				Seats.FirstOrDefault(x => x.Items.Any(y => y.Guid == item.Guid))
					.Items.FirstOrDefault(x => x.Guid == item.Guid)
					.OverrideItemQuantity(quantity);
			}

			UpdateCartTotal();
			UpdateCart();
		}

		public void OverridePrice(IEnumerable<CartItem> items, decimal price)
		{
			foreach (var item in items)
			{
				Seats.FirstOrDefault(x => x.Items.Any(y => y.Guid == item.Guid))
					.Items.FirstOrDefault(x => x.Guid == item.Guid)
					.OverrideItemPrice(price);
			}

			UpdateCartTotal();
			UpdateCart();
		}

		/// <summary>
		/// Appends a duplicate of each given item to that item's own seat.
		/// </summary>
		public void ReorderItems(IEnumerable<CartItem> items)
		{
			foreach (var item in items)
			{
				var seat = Seats.FirstOrDefault(x => x.Items.Any(y => y.Guid == item.Guid));
				var cartItem = seat.Items.FirstOrDefault(x => x.Guid == item.Guid).Duplicate();

				seat.Items.Add(cartItem);
			}
		}

		public void CreateDefaultSeat()
		{
			Seats.Add(new CartSeat("Guest", true));
		}

		/// <summary>
		/// Payments are routed by SeatId; a payment whose seat is not in the cart is not stored.
		/// </summary>
		public void AddPayment(CartPayment payment)
		{
			var seat = Seats.FirstOrDefault(x => x.Id == payment.SeatId);
			seat?.Payments.Add(payment);
		}

		public void RemovePayment(CartPayment payment)
		{
			var seat = Seats.FirstOrDefault(x => x.Id == payment.SeatId);
			seat?.Payments.RemoveAll(x => x.Id == payment.Id);
		}

		/// <summary>
		/// Only card payments still flagged RequireVoid with a matching reference number qualify;
		/// the first one found is voided.
		/// </summary>
		public void VoidCardPayment(string referenceNumber)
		{
			var payment = Payments.FirstOrDefault(x => x is VtpPayment vtpPayment && vtpPayment.RequireVoid && vtpPayment.Response.ReferenceNumber == referenceNumber);
			if (payment is VtpPayment p)
				p.Void();
		}

		public void CompleteAuthorizationPayment(string referenceNumber)
		{
			var payment = Payments.FirstOrDefault(x => x is AuthorizationPayment authorizationPayment && authorizationPayment.RequireVoid && authorizationPayment.Response.ReferenceNumber == referenceNumber);
			if (payment is AuthorizationPayment p)
				p.Complete();
		}

		/// <summary>
		/// Returns false if any discount failed to apply. OrderByDescending buffers ActiveDiscounts
		/// before the loop starts, so a failed discount that RemoveActiveDiscount takes out of the
		/// list does not break the enumeration. Higher ranks go first, so a lower-rank discount
		/// sees their amounts through GetItemDiscounts. A discount whose items are not all in the
		/// cart is skipped but stays active.
		/// </summary>
		public bool UpdateCart()
		{
			var applyResult = true;

			AppliedDiscounts.Clear();
			foreach (var activeDiscount in ActiveDiscounts.OrderByDescending(x => x.Discount.Rank))
			{
				var discountData = activeDiscount.Discount;
				var discountItems = activeDiscount.DiscountItems;

				var cartDiscount = GetCartDiscountsItems(discountItems, discountData);

				if (cartDiscount.Apply)
				{
					switch (activeDiscount.Discount.Type)
					{
						case "FixedPrice":
							applyResult &= ApplyFixedPriceType(cartDiscount, activeDiscount);
							break;
						case "Percent":
							applyResult &= ApplyPercentType(cartDiscount, activeDiscount);
							break;
						case "Amount":
							applyResult &= ApplyAmountType(cartDiscount, activeDiscount);
							break;
					}
				}
			}

			// Discounts are applied before totals are recomputed. Item TotalPrice values read
			// during application therefore come from the previous totals pass.
			UpdateItemsAppliedDiscounts();
			UpdateCartTotal();
			return applyResult;
		}

		/// <summary>
		/// For each item, TotalNoTaxes adds price minus discounts, and Total adds that plus taxes
		/// included in the price. Example: price 10.00, discounts 2.00, one included 10% tax:
		/// TaxesInPrice = 0.80, TotalPrice = 10.80, Total gains 8.80 and TotalNoTaxes gains 8.00.
		/// Taxes charged outside the price are not in Total.
		/// </summary>
		public void UpdateCartTotal()
		{
			decimal total = 0;
			decimal totalNoTaxes = 0;

			foreach (var item in Items)
			{
				decimal itemPrice = 0;

				// An overwritten price replaces the item price and its shortcut items' prices.
				if (item.IsPriceOverwritten)
				{
					itemPrice = item.PriceOverwritten;
				}
				else
				{
					itemPrice = item.TotalPriceNoTaxes;
					foreach (var si in item.ShortcutItems)
						itemPrice += si.GetItemPrice(true, true, true);
				}

				var discounts = GetItemDiscounts(item);

				var totalPrice = itemPrice - discounts;
				totalNoTaxes += totalPrice;

				// Included taxes are worked out on the discounted price, but TotalPrice is stored
				// before discounts are taken off.
				item.TaxesInPrice = CalculateTaxesInPrice(item.Taxes.Where(x => x.IsIncludedInPrice), totalPrice);
				itemPrice += item.TaxesInPrice;

				item.TotalPrice = itemPrice;
				itemPrice -= discounts;
				total += itemPrice;
			}

			TotalNoTaxes = totalNoTaxes;
			Total = total;
		}

		void UpdateItemsAppliedDiscounts()
		{
			foreach (var item in Items)
			{
				item.DiscountsApplied = GetPlainAppliedDiscounts(item.Guid);
			}
		}

		/// <summary>
		/// Sums rate percent of pretotal for each tax and rounds once at the end to two places,
		/// away from zero. Example: rates 5 and 8 on 10.00 give 0.50 + 0.80 = 1.30.
		/// </summary>
		decimal CalculateTaxesInPrice(IEnumerable<TaxData> taxes, decimal pretotal)
		{
			var taxtotal = 0.0m;

			foreach (var taxData in taxes)
			{
				taxtotal += (pretotal * taxData.Rate) / 100.0m;

			}

			return Math.Round(taxtotal, 2, MidpointRounding.AwayFromZero);
		}

		/// <summary>
		/// Gathers taxes charged outside the price, keyed by TaxId. Each item's base is its price
		/// (overwritten or with shortcut items) minus all its discounts. Amounts for a TaxId are
		/// summed unrounded, and only the first Name is kept. Example: two items each giving 0.333
		/// for the same tax add up to 0.666, which comes out as 0.67 when rounded.
		/// </summary>
		List<SeatTaxData> CalculateTaxesOutPrice(IEnumerable<CartItem> items, bool rounded)
		{
			var taxesDictionary = new Dictionary<int, TaxDetail>();

			foreach (var item in items)
			{
				var outTaxes = item.Taxes.Where(x => !x.IsIncludedInPrice);
				var alltotal = item.IsPriceOverwritten ? item.PriceOverwritten : item.TotalPriceNoTaxes;
				foreach (var itemShortcutItem in item.ShortcutItems)
				{
					if (!item.IsPriceOverwritten)
						alltotal += itemShortcutItem.GetItemPrice(true, true, true);
				}
				alltotal -= GetItemDiscounts(item);

				foreach (var tax in outTaxes)
				{
					var result = (alltotal * tax.Rate) / 100.0m;

					if (taxesDictionary.ContainsKey(tax.TaxId))
					{
						taxesDictionary[tax.TaxId].Amount += result;
						continue;
					}

					taxesDictionary.Add(tax.TaxId, new TaxDetail(tax.Name, result));
				}
			}

			var seatTaxes = new List<SeatTaxData>();

			foreach (var tax in taxesDictionary)
			{
				var seatTax = new SeatTaxData()
				{
					Id = tax.Key,
					Amount = rounded ? Math.Round(tax.Value.Amount, 2, MidpointRounding.AwayFromZero) : tax.Value.Amount,
					Name = tax.Value.Name
				};
				seatTaxes.Add(seatTax);
			}

			return seatTaxes;
		}

		#region Discount

		/// <summary>
		/// Creates the list for an item Guid on first use and appends; duplicates are kept.
		/// </summary>
		public void AddAppliedDiscount(Guid guid, AppliedDiscount appliedDiscount)
		{
			if (!AppliedDiscounts.ContainsKey(guid))
				AppliedDiscounts.Add(guid, new List<AppliedDiscount>());

			AppliedDiscounts[guid].Add(appliedDiscount);

		}

		/// <summary>
		/// An unknown Guid gets a new empty list, not stored in the dictionary.
		/// </summary>
		public List<AppliedDiscount> GetAppliedDiscounts(Guid guid)
		{
			if (!AppliedDiscounts.ContainsKey(guid))
				return new List<AppliedDiscount>();

			return AppliedDiscounts[guid];
		}

		/// <summary>
		/// Drops only the entries made by this discount's items, matched by DiscountItemGuid, and
		/// leaves empty lists in place.
		/// </summary>
		public void RemoveAppliedDiscount(ActiveDiscount activeDiscount)
		{
			if (activeDiscount != null)
			{
				foreach (var discountItem in activeDiscount.DiscountItems)
				{
					if (AppliedDiscounts.ContainsKey(discountItem.ItemGuid))
						AppliedDiscounts[discountItem.ItemGuid].RemoveAll(x => x.DiscountItemGuid == discountItem.InternalGuid);
				}
			}
		}

		public void RemoveItemDiscount(ActiveDiscount activeDiscount)
		{
			if (activeDiscount != null)
			{
				foreach (var itemDiscount in activeDiscount.DiscountItems)
				{
					var item = Items.FirstOrDefault(x => x.DiscountItems.Any(y => y.InternalGuid == itemDiscount.InternalGuid));
					item?.DiscountItems.RemoveAll(x => x.InternalGuid == itemDiscount.InternalGuid);
				}
			}
		}

		/// <summary>
		/// Builds the per-item summary shown on items. Automatic discounts are merged by DiscountId
		/// and manual ones by Guid, summing amounts and counting the entries merged. The buddy card
		/// number gets a space after every four characters, so "12345678" becomes "1234 5678 ".
		/// </summary>
		public List<AppliedDiscount> GetPlainAppliedDiscounts(Guid guid)
		{
			if (!AppliedDiscounts.ContainsKey(guid))
				return new List<AppliedDiscount>();

			var discountGroup = new List<AppliedDiscount>();

			discountGroup.AddRange(AppliedDiscounts[guid].Where(x => x.IsAutomatic).GroupBy(x => x.DiscountId).Select(x => new AppliedDiscount(x.First().Guid, x.First().DiscountItemGuid, x.First().DiscountId, x.First().Name, x.Sum(y => y.Discount), x.Count(), x.First().IsAutomatic, System.Text.RegularExpressions.Regex.Replace(x.First().BuddyCard, ".{4}", "$0 "))));
			discountGroup.AddRange(AppliedDiscounts[guid].Where(x => !x.IsAutomatic).GroupBy(x => x.Guid).Select(x => new AppliedDiscount(x.First().Guid, x.First().DiscountItemGuid, x.First().DiscountId, x.First().Name, x.Sum(y => y.Discount), x.Count(), x.First().IsAutomatic, System.Text.RegularExpressions.Regex.Replace(x.First().BuddyCard, ".{4}", "$0 "))));

			return discountGroup;
		}

		/// <summary>
		/// Sums every applied amount across all items, as stored at the time of the call.
		/// </summary>
		public decimal GetDiscountAmount()
		{
			return AppliedDiscounts.Sum(x => x.Value.Sum(y => y.Discount));
		}

		public decimal GetTaxesOutPrice()
		{
			return Taxes.Sum(x => x.Amount);
		}

		public decimal GetRoundedTaxesOutPrice()
		{
			return TaxesRounded.Sum(x => x.Amount);
		}

		/// <summary>
		/// An unknown seat id gives 0.
		/// </summary>
		public decimal GetSeatRoundedTaxesOutPrice(Guid id)
		{
			var seat = Seats.FirstOrDefault(x => x.Id == id);
			if (seat != null)
				return CalculateTaxesOutPrice(seat.Items, true).Sum(x => x.Amount);

			return 0;
		}

		#endregion

		#region Active Discount

		/// <summary>
		/// Registers the discount and adds a zero-amount entry per discount item. The buddy card
		/// number is recorded only on qualifier items that have a card. UpdateCart clears these
		/// entries and replaces them with computed amounts.
		/// </summary>
		public void StoreAppliedDiscount(ActiveDiscount activeDiscount)
		{
			ActiveDiscounts.Add(activeDiscount);

			foreach (var discountItem in activeDiscount.DiscountItems)
			{
				AddAppliedDiscount(discountItem.ItemGuid, new AppliedDiscount(discountItem.ItemGuid, discountItem.InternalGuid, activeDiscount.Discount.Id, activeDiscount.Discount.Name, activeDiscount.Discount.Type, discountItem.SubitemGuid, 0, activeDiscount.Discount.CollisionLevel, activeDiscount.AppliedAutomatically, activeDiscount.Discount.Rank, discountItem.IsQualifier ? activeDiscount.BuddyCard != null ? activeDiscount.BuddyCard.Number : string.Empty : string.Empty, discountItem.IsQualifier));
			}
		}

		public void StoreAppliedDiscount(List<ActiveDiscount> activeDiscounts)
		{
			foreach (var activeDiscount in activeDiscounts)
			{
				ActiveDiscounts.Add(activeDiscount);

				foreach (var discountItem in activeDiscount.DiscountItems)
				{
					AddAppliedDiscount(discountItem.ItemGuid, new AppliedDiscount(discountItem.ItemGuid, discountItem.InternalGuid, activeDiscount.Discount.Id, activeDiscount.Discount.Name, activeDiscount.Discount.Type, discountItem.SubitemGuid, 0, activeDiscount.Discount.CollisionLevel, activeDiscount.AppliedAutomatically, activeDiscount.Discount.Rank, discountItem.IsQualifier ? activeDiscount.BuddyCard != null ? activeDiscount.BuddyCard.Number : string.Empty : string.Empty, discountItem.IsQualifier));
				}
			}
		}

		/// <summary>
		/// Applied amounts and item links are removed before DisapplyDiscounts runs, and the
		/// discount leaves ActiveDiscounts last.
		/// </summary>
		public void RemoveActiveDiscount(ActiveDiscount activeDiscount)
		{
			RemoveAppliedDiscount(activeDiscount);
			RemoveItemDiscount(activeDiscount);

			activeDiscount.DisapplyDiscounts();
			ActiveDiscounts.Remove(activeDiscount);
		}

		/// <summary>
		/// Totals end up with no discounts, because UpdateCart runs with both discount stores
		/// empty.
		/// </summary>
		public void ClearDiscounts()
		{
			foreach (var activeDiscount in ActiveDiscounts)
				activeDiscount.DisapplyDiscounts();

			foreach (var item in Items)
				item.DiscountItems.Clear();

			ActiveDiscounts.Clear();
			AppliedDiscounts.Clear();

			UpdateCart();
		}

		public void ClearAutomaticDiscounts()
		{
			// ToList copies the selection because RemoveActiveDiscount changes ActiveDiscounts
			// inside the loop.
			foreach (var appliedDiscount in ActiveDiscounts.Where(x => x.AppliedAutomatically).ToList())
				RemoveActiveDiscount(appliedDiscount);

			foreach (var appliedDiscount in AppliedDiscounts.Values)
				appliedDiscount.RemoveAll(x => x.IsAutomatic);

			UpdateCart();
		}

		public void RemoveDiscountItem(Guid itemGuid, Guid discountGuid)
		{
			Items.FirstOrDefault(x => x.Guid == itemGuid).DiscountItems.RemoveAll(x => x.InternalGuid == discountGuid);
		}

		public List<string> GetPromoCodesApplied()
		{
			return ActiveDiscounts.Where(x => !String.IsNullOrEmpty(x.PromoCode)).Select(x => x.PromoCode).ToList();
		}

		/// <summary>
		/// Attaches each discount item to the cart item whose Guid it names; items not in the cart
		/// are skipped.
		/// </summary>
		public void ActivateDiscount(ActiveDiscount activeDiscount)
		{
			foreach (var discountItem in activeDiscount.DiscountItems)
			{
				Items.FirstOrDefault(x => x.Guid == discountItem.ItemGuid)?.DiscountItems.Add(discountItem);
			}
		}

		public List<DiscountItemData> GetItemDiscountItems(Guid guid)
		{
			var item = Items.FirstOrDefault(x => x.Guid == guid);

			if (item == null)
				return null;

			return item.DiscountItems;
		}

		/// <summary>
		/// Gives the discount a new InternalGuid, then reapplies every discount. A false result
		/// means at least one discount failed, and failed ones have been removed from
		/// ActiveDiscounts.
		/// </summary>
		public bool AddActiveDiscount(ActiveDiscount activeDiscount)
		{
			activeDiscount.Discount.InternalGuid = Guid.NewGuid();
			ActiveDiscounts.Add(activeDiscount);
			var success = UpdateCart();

			return success;
		}



		public List<CardData> GetBuddyCardsInCart()
		{
			return ActiveDiscounts.Where(x => x.BuddyCard != null).Select(x => x.BuddyCard).ToList();
		}

		/// <summary>
		/// Counts discount items, not discounts, so one promo discount covering three items counts
		/// as 3.
		/// </summary>
		public int GetPromoCodeAppliedTimes(int campaingId)
		{
			return ActiveDiscounts.Where(x => x.Discount.IsPromoCode && x.Discount.CampaignId == campaingId).Sum(x => x.DiscountItems.Count);
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Base price of an item plus its shortcut items, with or without add-on prices as the
		/// discount asks.
		/// </summary>
		decimal GetItemPrice(CartItem item, bool addonPriceIncluded)
		{
			var itemPrice = item.GetItemPrice(addonPriceIncluded, false, false);

			foreach (var si in item.ShortcutItems)
			{
				itemPrice += si.GetItemPrice(addonPriceIncluded, false, true);
			}

			return itemPrice;
		}

		/// <summary>
		/// With discountId 0 it sums every amount on the item. Otherwise it sums amounts from other
		/// discounts on the same subitem, which is the price already taken by earlier, higher-rank
		/// discounts.
		/// </summary>
		decimal GetItemDiscounts(CartItem item, int discountId = 0, Guid subitemGuid = default(Guid))
		{
			if (!AppliedDiscounts.ContainsKey(item.Guid))
				return 0;

			if (discountId == 0)
				return AppliedDiscounts[item.Guid].Sum(x => x.Discount);
			else
				return AppliedDiscounts[item.Guid].Where(x => x.DiscountId != discountId && x.SubItemGuid == subitemGuid).Sum(x => x.Discount);
		}

		/// <summary>
		/// Builds one CartDiscountItem per discount item. Qualifiers that do not take the discount
		/// get zero prices, so they stay in the count without taking any amount. If one discounted
		/// item is missing, the loop stops and Apply stays false.
		/// </summary>
		CartDiscount GetCartDiscountsItems(List<DiscountItemData> discountItems, DiscountData discount)
		{
			var cartDiscount = new CartDiscount();
			var itemNotFound = false;

			foreach (var discountItem in discountItems)
			{
				decimal itemPrice = 0;
				decimal freeAddonsPrice = 0;
				decimal itemSinglePrice = 0;

				if (!discountItem.IsQualifier || discountItem.Rule.ApplyToQualifiers)
				{
					var item = Items.FirstOrDefault(x => x.Guid == discountItem.ItemGuid);

					if (item == null)
					{
						itemNotFound = true;
						break;
					}

					itemPrice = GetItemPrice(item, discount.AddonPriceIncluded);
					itemPrice -= GetItemDiscounts(item, discount.Id, discountItem.SubitemGuid);
					freeAddonsPrice = discount.AddonPriceIncluded ? 0 : item.GetFreeAddons(discountItem.Rule.FreeAddons);
					// Uses the TotalPrice left by the last UpdateCartTotal, rounded to the cent.
					itemSinglePrice = Math.Round(item.TotalPrice / item.Quantity, 2);
				}

				var cartDiscountItem = new CartDiscountItem(discountItem, itemPrice, freeAddonsPrice, itemSinglePrice);
				cartDiscount.Items.Add(cartDiscountItem);
			}

			if (!itemNotFound)
				cartDiscount.Apply = true;

			return cartDiscount;
		}

		/// <summary>
		/// Each item gets percent of its FullAmount, rounded to the cent away from zero, minus its
		/// rule's DiscountReduction. If a result is larger than the item's total and the discount
		/// is not forced, the loop stops. The list is then shorter than the items, and the discount
		/// is removed with false returned. A forced discount is capped at the item total instead.
		/// </summary>
		bool ApplyPercentDiscount(CartDiscount cartDiscount, ActiveDiscount activeDiscount, decimal percentToDiscount)
		{
			var discountsApply = new List<(Guid itemGuid, AppliedDiscount)>();
			var discountData = activeDiscount.Discount;

			decimal totalAmountDiscounted = 0;

			foreach (var cartDiscountItem in cartDiscount.Items)
			{
				var discountResult = Math.Round(cartDiscountItem.FullAmount * percentToDiscount / 100, 2, MidpointRounding.AwayFromZero);

				totalAmountDiscounted += discountResult;

				discountResult = discountResult - Math.Round(cartDiscountItem.DiscountItem.Rule.DiscountReduction, 2, MidpointRounding.AwayFromZero);

				if (discountResult > cartDiscountItem.ItemTotalAmount)
				{
					if (!discountData.IsForced)
						break;
					else
						discountResult = cartDiscountItem.ItemTotalAmount;
				}

				discountsApply.Add((cartDiscountItem.DiscountItem.ItemGuid, new AppliedDiscount(activeDiscount.InternalGuid, cartDiscountItem.DiscountItem.InternalGuid, discountData.Id, discountData.Name, discountData.Type, cartDiscountItem.DiscountItem.SubitemGuid, discountResult, discountData.CollisionLevel, activeDiscount.AppliedAutomatically, discountData.Rank, cartDiscountItem.DiscountItem.IsQualifier ? activeDiscount.BuddyCard != null ? activeDiscount.BuddyCard.Number : string.Empty : string.Empty, cartDiscountItem.DiscountItem.IsQualifier)));
			}

			// Pennies lost to per-item rounding are handed out one at a time to non-qualifier
			// entries, largest discount first, in a cycle. Example: FullAmount 0.28 at 10% is
			// 0.03, while two items of 0.14 give 0.01 each, so one penny goes to the first entry.
			var missingpennies = Math.Round(cartDiscount.FullAmount * percentToDiscount / 100, 2) - totalAmountDiscounted;
			if (missingpennies > 0)
			{
				int missing = (int)(missingpennies * 100);

				int count = 0;
				var sorted = discountsApply.Where(x => !x.Item2.IsQualifier).OrderByDescending(x => x.Item2.Discount);
				int listcount = sorted.Count();

				while (missing > 0)
				{
					sorted.ElementAt(count).Item2.AddPenny();
					missing--;

					count = (count + 1 > listcount - 1) ? 0 : count + 1;
				}
			}

			// Amounts are stored only when every item got one, so a failed discount leaves nothing
			// in AppliedDiscounts.
			if (discountsApply.Count == cartDiscount.Items.Count)
			{
				foreach (var (itemGuid, appliedDiscount) in discountsApply)
				{
					AddAppliedDiscount(itemGuid, appliedDiscount);
				}
				return true;
			}

			RemoveActiveDiscount(activeDiscount);
			return false;
		}

		/// <summary>
		/// Spreads a fixed amount over the items in proportion to FullAmount, rounding each share
		/// down to the cent. A zero or negative amount removes the discount and returns false.
		/// </summary>
		bool ApplyDiscount(CartDiscount cartDiscount, ActiveDiscount activeDiscount, decimal amountToDiscount)
		{
			var discountsApply = new List<(Guid itemGuid, AppliedDiscount)>();
			var discountData = activeDiscount.Discount;

			decimal totalAmountDiscounted = 0;

			if (amountToDiscount > 0)
			{
				// MaxAmount above zero caps the amount: with MaxAmount 5, a 7.00 discount becomes
				// 5.00.
				amountToDiscount = discountData.MaxAmount > 0 && amountToDiscount >= discountData.MaxAmount ? discountData.MaxAmount : amountToDiscount;
				// Items are sorted by FullAmount ascending and grouped by item Guid. Each group is
				// then walked in reverse, so an item's larger entries are handled first.
				cartDiscount.Items.Sort((x, y) => x.FullAmount.CompareTo(y.FullAmount));

				// For a simple Amount discount each item gets the whole amount, not a share.
				bool simpleDiscount = discountData.Type == "Amount" && discountData.Method == "Simple";

				foreach (var group in cartDiscount.Items.GroupBy(x => x.DiscountItem.ItemGuid))
				{
					foreach (var cartDiscountItem in group.Reverse())
					{
						decimal itemPercent = simpleDiscount ? 1 : cartDiscountItem.FullAmount / cartDiscount.FullAmount;
						// Example: 10.00 over three items with equal FullAmount gives 3.33 each,
						// totalling 9.99, so one penny is added below.
						var discountResult = RoundDownToPenny(itemPercent * amountToDiscount);

						totalAmountDiscounted += discountResult;

						// A break here leaves only the current group; the count check below still
						// rejects the discount.
						discountResult = discountResult - Math.Round(cartDiscountItem.DiscountItem.Rule.DiscountReduction, 2);

						if (discountResult > cartDiscountItem.ItemTotalAmount)
						{
							if (!discountData.IsForced)
								break;
							else
								discountResult = cartDiscountItem.ItemTotalAmount;
						}

						discountsApply.Add((cartDiscountItem.DiscountItem.ItemGuid, new AppliedDiscount(activeDiscount.InternalGuid, cartDiscountItem.DiscountItem.InternalGuid, discountData.Id, discountData.Name, discountData.Type, cartDiscountItem.DiscountItem.SubitemGuid, discountResult, discountData.CollisionLevel, activeDiscount.AppliedAutomatically, discountData.Rank, cartDiscountItem.DiscountItem.IsQualifier ? activeDiscount.BuddyCard != null ? activeDiscount.BuddyCard.Number : string.Empty : string.Empty, cartDiscountItem.DiscountItem.IsQualifier)));
					}
				}

				if(amountToDiscount > totalAmountDiscounted)
				{
					var missingpennies = (int)((amountToDiscount - totalAmountDiscounted) * 100);

					int count = 0;
					var sorted = discountsApply.Where(x => !x.Item2.IsQualifier).OrderByDescending(x => x.Item2.Discount);
					int listcount = sorted.Count();

					while (missingpennies > 0)
					{
						sorted.ElementAt(count).Item2.AddPenny();
						missingpennies--;

						count = (count + 1 > listcount - 1) ? 0 : count + 1;
					}
				}

				if (discountsApply.Count == cartDiscount.Items.Count)
				{
					foreach (var (itemGuid, appliedDiscount) in discountsApply)
					{
						AddAppliedDiscount(itemGuid, appliedDiscount);
					}
					return true;
				}
			}

			RemoveActiveDiscount(activeDiscount);
			return false;
		}

		/// <summary>
		/// The discount is what brings the items' price, plus free add-ons, down to the fixed
		/// price. Example: items at 12.00, no free add-ons and a fixed price of 8.00 give 4.00 to
		/// spread. A fixed price at or above the items' price gives zero or less, and the discount
		/// fails.
		/// </summary>
		bool ApplyFixedPriceType(CartDiscount cartDiscount, ActiveDiscount activeDiscount)
		{
			var amountToDiscount = (cartDiscount.Amount + cartDiscount.FreeAddons) - activeDiscount.Discount.Amount;

			return ApplyDiscount(cartDiscount, activeDiscount, amountToDiscount);
		}

		bool ApplyAmountType(CartDiscount cartDiscount, ActiveDiscount activeDiscount)
		{
			var amountToDiscount = activeDiscount.Discount.Amount;

			return ApplyDiscount(cartDiscount, activeDiscount, amountToDiscount);
		}

		bool ApplyPercentType(CartDiscount cartDiscount, ActiveDiscount activeDiscount)
		{
			var percentToDiscount = activeDiscount.Discount.Amount;

			return ApplyPercentDiscount(cartDiscount, activeDiscount, percentToDiscount);
		}

		/// <summary>
		/// Truncates toward negative infinity at the cent: 3.339 becomes 3.33 and -3.331 becomes
		/// -3.34.
		/// </summary>
		decimal RoundDownToPenny(decimal value)
		{
			return (Math.Floor(value * 100))/100;
		}
		#endregion
	}
}
