using System;
using System.Collections.Generic;
using System.Linq;

namespace Shared
{
	public static class DiscountHandler
	{
		/// <summary>
		/// Checks run in a fixed order and the first failure is returned: schedule, subtotal,
		/// discountable items, use limit, promo campaign limit, then the section rules. Only an
		/// Apply result carries the ActiveDiscount.
		/// </summary>
		public static DiscountResult TryAddDiscount(DiscountData discount, CartData cart, List<CartItem> specificItems = null, string promoCode = "", CardData savedBuddyCard = null)
		{
			//Check if this deal is configured to be applied only in certain schedule
			if (!discount.ScheduleIsValid())
			{
				return new DiscountResult(DiscountResultType.NotAllow, "This deal cannot be applied due to date and time restriction");
			}

			//Check the subtotal requirement before evaluate the combo
			if(discount.SubtotalRequirement != 0){
				if(cart?.TotalNoTaxes < discount.SubtotalRequirement)
				{
					return new DiscountResult(DiscountResultType.NotAllow, string.Format("Order total must be ${0:F2} or greater in order to apply discount", discount.SubtotalRequirement));
				}
			}

			//Filter the items that are discountable
			var filteredItems = (specificItems ?? cart.Items)?.Where(x => x.IsDiscountable);
			if (filteredItems == null || filteredItems.Count(x => x.IsDiscountable) == 0)
			{
				//Check if any item is discountable to evaluate or display the wizard
				return new DiscountResult(DiscountResultType.Wizard, "Please make sure you have added the required items to your cart first and then select the discount");
			}

			//Check if the maximum uses was reached
			if(discount.MaxUses > 0 && cart.ActiveDiscounts.Count(x => x.Discount.Id == discount.Id) >= discount.MaxUses){
				// A MaxUses of zero or less means no limit. Every active copy of this deal already
				// in the cart counts as one use.
				return new DiscountResult(DiscountResultType.NotAllow, "This deals is applied the maximum times possible");
			}

			//Check if this discount is a promo code and the usage in this order is not reached yet
			if(discount.IsPromoCode && discount.CampaignUsesRemaining != null && discount.CampaignId != null && cart.GetPromoCodeAppliedTimes(discount.CampaignId.Value) >= discount.CampaignUsesRemaining){
				// Checked only when both the campaign id and the remaining uses are set. Otherwise
				// this method puts no per-order limit on a promo code.
				return new DiscountResult(DiscountResultType.PromoCodeExceeded, "The code entered has already been used");
			}

			// "Simple" and "SpreadSimple" need either no sections or one section that fits. Every
			// other method needs every section fulfilled.
			var applyResult = (discount.Method == "Simple" || discount.Method == "SpreadSimple")
			   ? SimpleSectionApplies(discount, cart, filteredItems)
			   : SectionsApplies(discount, cart, filteredItems);

			//Evaluate if each section applies to apply the discount
			ActiveDiscount activeDiscount = applyResult.activeDiscount;
			// Promo code and card are kept on the active discount so re-evaluation can pass them
			// back into this method.
			activeDiscount.PromoCode = promoCode;
			activeDiscount.BuddyCard = savedBuddyCard;
			//Indicate if deal was automatic.
			activeDiscount.AppliedAutomatically = discount.IsAutomatic;

			// A package deal that does not fit yet opens the wizard so the user can pick items.
			// Other deals are refused.
			if (applyResult.showDiscount)
			{
				return new DiscountResult(DiscountResultType.Apply, string.Empty, activeDiscount);
			}
			//Display the wizard first
			else if (discount.IsPackage)
			{
				return new DiscountResult(DiscountResultType.Wizard, "Please make sure you have added the required items to your cart first and then select the discount");
			}
			else
			{
				return new DiscountResult(DiscountResultType.NotAllow, "Please make sure you have added the required items to your cart first and then select the discount");
			}
		}

		/// <summary>
		/// Validates the discount within the current time.
		/// </summary>
		/// <returns><c>true</c>, if is valid was valided, <c>false</c> otherwise.</returns>
		/// <param name="discount">Discount.</param>
		public static bool ScheduleIsValid(this DiscountData discount)
		{
			// With no schedule the deal is always valid. With several schedules, only the first is
			// checked.
			if (discount.Schedules != null && discount.Schedules.Count > 0)
			{
				var schedule = discount.Schedules.First();

				var timeFrom = schedule.TimeFrom.TimeOfDay;
				var timeTo = schedule.TimeTo.TimeOfDay;
				// Uses device local time. The window does not wrap midnight, so 22:00 to 02:00
				// never passes. A window of 11:00 to 14:00 passes from 11:00 through 14:00
				// inclusive.
				var timeNow = DateTime.Now.TimeOfDay;
				var today = DateTime.Today.DayOfWeek;
				var day = false;

				switch (today)
				{
					case DayOfWeek.Sunday:
						day = schedule.Sunday;
						break;
					case DayOfWeek.Monday:
						day = schedule.Monday;
						break;
					case DayOfWeek.Tuesday:
						day = schedule.Tuesday;
						break;
					case DayOfWeek.Wednesday:
						day = schedule.Wednesday;
						break;
					case DayOfWeek.Thursday:
						day = schedule.Thursday;
						break;
					case DayOfWeek.Friday:
						day = schedule.Friday;
						break;
					case DayOfWeek.Saturday:
						day = schedule.Saturday;
						break;
				}

				// An unset start or end time (MinValue, the same as default) makes the deal
				// invalid all day.
				var toTime = schedule.TimeTo != DateTime.MinValue && schedule.TimeTo != default(DateTime) ? timeTo >= timeNow : false;
				var fromTime = schedule.TimeFrom != DateTime.MinValue && schedule.TimeFrom != default(DateTime) ? timeFrom <= timeNow : false;

				return day && toTime && fromTime;
			}

			return true;
		}

		/// <summary>
		/// With no sections, any discountable unit can qualify. With sections, the first section
		/// that reaches its required groupings wins. Returns the flag and the units collected.
		/// </summary>
		private static(bool showDiscount, ActiveDiscount activeDiscount) SimpleSectionApplies(DiscountData discount, CartData cart, IEnumerable<CartItem> items)
		{
			var showDiscount = false;
			var activeDiscount = new ActiveDiscount(discount);
			//in case there is no rules to evaluate then apply the amount requested for any item
			if (discount.Sections == null || discount.Sections.Count == 0)
			{
				var discountItemDataList = new List<DiscountItemData>();
				//Get the maximum number or items to evaluate
				//Max 1 in simple mode else 10000
				var maximunGrouping = (discount.Method == "Simple" || discount.Type == "FixedPrice")
									  ? 1 : 10000;
				//Evaluate each item available
				foreach (var item in items.OrderByDescending(x => x.TotalPrice / x.Quantity))
				{
					// Units are taken from the highest per-unit price down. Simple or FixedPrice
					// takes one unit in total and other methods take up to 10000; each call
					// subtracts what it took.
					maximunGrouping -= ApplyItemToSectionSimple(activeDiscount, discountItemDataList, item, discount, cart, maximunGrouping);
					if (maximunGrouping == 0)
					{
						break;
					}
				}

				//store the items applied
				activeDiscount.DiscountItems = discountItemDataList;

				// The deal shows only if at least one unit was taken.
				showDiscount = activeDiscount.DiscountItems.Count() > 0;
			}
			else
			{
				foreach (var section in discount.Sections)
				{
					// Promo codes use the section's own counts. Other deals need a single
					// grouping.
					var sectionRequeridItemsToApply = discount.IsPromoCode ? section.RequiredItems : 1;
					var maximunGrouping = discount.IsPromoCode ? section.MaximumGroupings : ((discount.Method == "Simple" || discount.Type == "FixedPrice")
						                      ? 1 : 10000); //Max 1 in simple mode else 10000
					var maximunGroupingApplied = 0;
					var sectionStartCount = activeDiscount.DiscountItems.Count;

					foreach (var rule in OrderRules(section.Rules, items, cart, discount))
					{
						bool ruleApply;
						// Each pass tries to build one more grouping from this rule. Passes repeat
						// until one fails or the maximum is reached.
						do
						{
							ruleApply = false;
							// Each pass starts a fresh list, so units gathered by an unfinished
							// pass are dropped and never reach the active discount.
							var discountItemDataList = new List<DiscountItemData>();
							var quantityReceivedToApply = rule.QuantityReceived;
							var quantityRequiredToApply = rule.QuantityRequired;
							var quantityRequiredApplied = 0;
							var quantityReceivedApplied = 0;
							//evaluate first the lower items if its a discount items else bigger items first
							foreach (var item in (rule.QuantityRequired > 0 ? items.OrderByDescending(x => x.TotalPrice / x.Quantity)
								: items.OrderBy(x => x.TotalPrice / x.Quantity)))
							{
								// Units are scanned from the highest per-unit price when the rule
								// has required units, and from the lowest otherwise.
								var discountsApplied = cart.GetAppliedDiscounts(item.Guid);

								if (RuleEvaluation(item, discountsApplied, discount, rule)) //default
								{
									var itemDiscounts = activeDiscount.DiscountItems.Where(x => x.ItemGuid == item.Guid).ToList();
									var availableItems = GetAvailableItems(discount, discountsApplied, item, itemDiscounts);

									if (availableItems.Count > 0)
									{
										// Units still missing for this grouping. Example: with 2
										// required and 1 received, after 1 unit is taken, 2 are
										// still needed.
										var needed = quantityReceivedToApply + quantityRequiredToApply - quantityRequiredApplied - quantityReceivedApplied;
										var quantityToAdd = availableItems.Count > needed ? needed : availableItems.Count;
										// The first offQueue units added from this item get true
										// as the last argument. With ApplyToQualifiers set, none
										// do.
										var offQueue = rule.ApplyToQualifiers ? 0 : rule.QuantityRequired - quantityRequiredApplied;

										for (var i = 0; i < quantityToAdd; i++)
										{
											discountItemDataList.Add(new DiscountItemData(item.Guid, availableItems[i], rule, discount, i < offQueue));
										}

										// Required units are filled before received ones. Example:
										// 2 required, 1 received and an item with 3 free units
										// gives 2 required and 1 received, which completes the
										// grouping.
										var numberOfDiscountItemRequired = Math.Min(quantityToAdd, rule.QuantityRequired - quantityRequiredApplied);
										quantityRequiredApplied += numberOfDiscountItemRequired;
										quantityReceivedApplied += quantityToAdd - numberOfDiscountItemRequired;

										// Both counts must match exactly before the units are
										// committed. The scan then restarts for the next grouping.
										if (rule.QuantityRequired == quantityRequiredApplied && quantityReceivedToApply == quantityReceivedApplied)
										{
											ruleApply = true;
											maximunGroupingApplied++;
											//Add the discount items 
											activeDiscount.DiscountItems.AddRange(discountItemDataList);
											break;
										}
									}
								}
							}
						}
						while (ruleApply && maximunGrouping != maximunGroupingApplied);

						// Once the maximum is reached, no further rules are tried for this
						// section.
						if (maximunGrouping == maximunGroupingApplied)
						{
							break;
						}
					}

					//Evaluate the maximum grouping
					if (sectionRequeridItemsToApply <= maximunGroupingApplied)
					{
						// The grouping count runs across all rules of the section, so several
						// rules together can meet RequiredItems. Units committed by a section
						// that fell short are removed before the next section is tried.
						showDiscount = true;
						break;
					}

					activeDiscount.DiscountItems.RemoveRange(sectionStartCount, activeDiscount.DiscountItems.Count - sectionStartCount);
				}
			}

			return (showDiscount, activeDiscount);
		}

		/// <summary>
		/// Returns how many units of this item were taken, never more than maximumGrouping. With a
		/// null rule, only the per-item use limit is checked.
		/// </summary>
		private static int ApplyItemToSectionSimple(ActiveDiscount activeDiscount, List<DiscountItemData> currentDiscountItems, CartItem item, DiscountData discount, CartData cart, int maximumGrouping, RuleData rule = null)
		{
			var discountsApplied = cart.GetAppliedDiscounts(item.Guid);
			var evaluation = RuleEvaluation(item, discountsApplied, discount, rule);

			if (evaluation)
			{
				var itemDiscounts = activeDiscount.DiscountItems.Where(x => x.ItemGuid == item.Guid).ToList();
				var availableItems = GetAvailableItems(discount, discountsApplied, item, itemDiscounts);

				if (availableItems.Count > 0)
				{
					var quantity = Math.Min(availableItems.Count, maximumGrouping);
					for (var i = 0; i < quantity; i++)
					{
						// With no rule, each entry gets a new empty RuleData.
						var discountItemDatum = new DiscountItemData(item.Guid, availableItems[i], rule ?? new RuleData(), discount, false);
						currentDiscountItems.Add(discountItemDatum);
					}
					return quantity;
				}
			}
			return 0;
		}

		/// <summary>
		/// Rules with required units come first, sorted by most units required and then by highest
		/// matching unit price. The rest follow: matched rules cheapest first, then rules that
		/// match no item.
		/// </summary>
		private static List<RuleData> OrderRules(List<RuleData> rules, IEnumerable<CartItem> items, CartData cart, DiscountData discount)
		{
			var dictRules = new Dictionary<RuleData, decimal>();
			foreach (var rule in rules)
			{
				var price = (decimal)0.0;
				var isDiscount = rule.QuantityRequired > 0;
				foreach (var item in items)
				{
					var discountsApplied = cart.GetAppliedDiscounts(item.Guid);
					if (RuleEvaluation(item, discountsApplied, discount, rule))
					{
						if (isDiscount)
						{
							if (price < item.TotalPrice / item.Quantity)
							{
								price = item.TotalPrice / item.Quantity;
							}
						}
						else if (price == 0 || price > item.TotalPrice / item.Quantity)
						{
							price = item.TotalPrice / item.Quantity;
						}
					}
				}
				// The dictionary is keyed by rule, so the same rule appearing twice in the list
				// throws.
				dictRules.Add(rule, price);
			}

			//Order first by Ruleswith discounts ordered from the most expensive, then the ones with free items ordered from the less expensive
			var orderRules = dictRules.Where(x => x.Key.QuantityRequired > 0).OrderByDescending(x => x.Key.QuantityRequired).ThenByDescending(x => x.Value)
				.Select(x => x.Key).ToList();
			orderRules.AddRange(dictRules.Where(x => x.Key.QuantityRequired == 0).OrderByDescending(x => x.Value != 0).ThenBy(x => x.Value)
								.Select(x => x.Key));
			return orderRules;
		}

		/// <summary>
		/// All sections must be fulfilled, and the first one that is not stops the evaluation.
		/// Units taken by an earlier section are no longer available to later ones.
		/// </summary>
		private static(bool showDiscount, ActiveDiscount activeDiscount) SectionsApplies(DiscountData discount, CartData cart, IEnumerable<CartItem> items)
		{
			var showDiscount = true;

			var activeDiscount = new ActiveDiscount(discount);

			foreach (var section in discount.Sections)
			{
				var fulfilled = false;

				var sectionRequeridItemsToApply = section.RequiredItems;
				var maximunGrouping = section.MaximumGroupings;
				var maximunGroupingApplied = 0;

				foreach (var rule in OrderRules(section.Rules, items, cart, discount))
				{
					bool ruleApply;
					do
					{
						ruleApply = false;
						var discountItemDataList = new List<DiscountItemData>();
						var quantityReceivedToApply = rule.QuantityReceived;
						var quantityRequiredToApply = rule.QuantityRequired;
						var quantityRequiredApplied = 0;
						var quantityReceivedApplied = 0;
						//evaluate first the lower items if its a discount items else bigger items first
						foreach (var item in (rule.QuantityRequired > 0 ? items.OrderByDescending(x => x.TotalPrice / x.Quantity) : items.OrderBy(x => x.TotalPrice / x.Quantity)))
						{
							var discountsApplied = cart.GetAppliedDiscounts(item.Guid);

							if (RuleEvaluation(item, discountsApplied, discount, rule))
							{
								var itemDiscounts = activeDiscount.DiscountItems.Where(x => x.ItemGuid == item.Guid).ToList();
								var availableItems = GetAvailableItems(discount, discountsApplied, item, itemDiscounts);

								if (availableItems.Count > 0)
								{
									var needed = quantityReceivedToApply + quantityRequiredToApply - quantityRequiredApplied - quantityReceivedApplied;
									var quantityToAdd = availableItems.Count > needed ? needed : availableItems.Count;
									var offQueue = rule.ApplyToQualifiers ? 0 : rule.QuantityRequired - quantityRequiredApplied;

									for (var i = 0; i < quantityToAdd; i++)
									{
										discountItemDataList.Add(new DiscountItemData(item.Guid, availableItems[i], rule, discount, i < offQueue));
									}

									var numberOfDiscountItemRequired = Math.Min(quantityToAdd, rule.QuantityRequired - quantityRequiredApplied);
									quantityRequiredApplied += numberOfDiscountItemRequired;
									quantityReceivedApplied += quantityToAdd - numberOfDiscountItemRequired;

									if (rule.QuantityRequired == quantityRequiredApplied && quantityReceivedToApply == quantityReceivedApplied)
									{
										ruleApply = true;
										maximunGroupingApplied++;
										//Add the discount items 
										activeDiscount.DiscountItems.AddRange(discountItemDataList);
										break;
									}
								}
							}
						}
					}
					while (ruleApply && maximunGrouping != maximunGroupingApplied);

					//Evaluate the maximum grouping
					if (sectionRequeridItemsToApply <= maximunGroupingApplied)
					{
						// The grouping count is shared by every rule in the section.
						fulfilled = true;
					}

					if (maximunGrouping == maximunGroupingApplied)
					{
						break;
					}
				}

				//Evaluate the section fulfilled
				if (!fulfilled)
				{
					showDiscount = false;
					break;
				}
			}

			return (showDiscount, activeDiscount);
		}

		/// <summary>
		/// Check if the item applies to this section
		/// </summary>
		/// <param name="deal">Deal.</param>
		/// <param name="section">Section.</param>
		/// <param name="item">Item.</param>
		/// <param name="appliedDiscounts">Applied discounts.</param>
		public static bool ItemApplySection(DiscountData deal, SectionData section, CartItem item, List<AppliedDiscount> appliedDiscounts = null)
		{
			// Rules with an ItemId set are tried first. Order does not change the result, which is
			// true if any rule matches. A null list skips the per-item use check.
			foreach (var rule in section.Rules.OrderBy(x => x.ItemId == default(int))){
				if(RuleEvaluation(item, appliedDiscounts, deal, rule))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Evaluates the active discount in the cart
		/// </summary>
		/// <returns>The result type of evaluating the discount again</returns>
		/// <param name="activeDiscount">Active discount.</param>
		/// <param name="cart">Cart.</param>
		public static DiscountResultType EvaluateActiveDiscount(ActiveDiscount activeDiscount, CartData cart)
		{
			//Select the items evaluated and lok for the discounts applied to them
			var filteredItems = cart.Items.Where(x => x.DiscountItems.Any(y => activeDiscount.DiscountItems.Any(z => z.InternalGuid == y.InternalGuid))).ToList();

			//Remove the active discount from the list
			cart.RemoveActiveDiscount(activeDiscount);
			//The item prices change so the cart should be updated before evaluated again
			cart.UpdateCart();

			// The deal is removed and prices refreshed first so that its own entries do not block
			// the units it held. Only those units are tried again.
			var discountResult = TryAddDiscount(activeDiscount.Discount, cart, filteredItems, activeDiscount.PromoCode, activeDiscount.BuddyCard);

			//If the discount is applicable set the new discount applied and properties.
			if (discountResult.Result == DiscountResultType.Apply)
			{
				// If the deal no longer applies, it stays removed from the cart.
				cart.ActivateDiscount(discountResult.ActiveDiscount);
				cart.StoreAppliedDiscount(discountResult.ActiveDiscount);
				//The item prices change so the cart should be updated before evaluated again
				cart.UpdateCart();
			}

			return discountResult.Result;
		}

		/// <summary>
		/// Evaluates the current cart.
		/// </summary>
		/// <param name="cart">Cart.</param>
		public static void EvaluateCurrentCart(CartData cart)
		{
			// Copied before ClearDiscounts so the loop reads the earlier set of active discounts.
			var discounts = cart.ActiveDiscounts.ToList();

			cart.ClearDiscounts();

			// Higher rank claims units first. Deals that no longer fit are dropped.
			foreach (var discount in discounts.OrderByDescending(x => x.Discount.Rank))
			{
				var discountResult = TryAddDiscount(discount.Discount, cart, null, discount.PromoCode, discount.BuddyCard);
				if (discountResult.Result == DiscountResultType.Apply)
				{
					cart.ActivateDiscount(discountResult.ActiveDiscount);
					cart.StoreAppliedDiscount(discountResult.ActiveDiscount);
					//The item prices change so the cart should be updated before evaluated again
					cart.UpdateCart();
				}
			}
		}

		/// <summary>
		/// Evaluates the automatic deals.
		/// </summary>
		/// <param name="discounts">Discounts.</param>
		/// <param name="cart">Cart.</param>
		public static void EvaluateAutomaticDeals(IEnumerable<DiscountData> discounts, CartData cart)
		{
			cart.ClearAutomaticDiscounts();

			if (discounts != null && discounts.Count() > 0)
			{
				foreach (var discount in discounts.OrderByDescending(x => x.Rank))
				{
					bool apply = true;
					// Each deal is applied as many times as it keeps fitting, highest rank first.
					// The loop ends only when TryAddDiscount returns something other than Apply.
					do
					{
						var discountResult = TryAddDiscount(discount, cart);
						if (discountResult.Result == DiscountResultType.Apply)
						{
							cart.ActivateDiscount(discountResult.ActiveDiscount);
							cart.StoreAppliedDiscount(discountResult.ActiveDiscount);
							//The item prices change so the cart should be updated before evaluated again
							cart.UpdateCart();
						}
						else
						{
							apply = false;
						}
					}
					while (apply);
				}
			}
		}

		/// <summary>
		/// Gets the available items using the collision level setting
		/// </summary>
		/// <returns>The available items.</returns>
		/// <param name="discount">Discount.</param>
		/// <param name="discountsApplied">Discounts applied.</param>
		/// <param name="item">Item.</param>
		/// <param name="discountItems">Discount items.</param>
		private static List<Guid> GetAvailableItems(DiscountData discount, List<AppliedDiscount> discountsApplied, CartItem item, List<DiscountItemData> discountItems)
		{
			//Calculate the rest needed being the total 100
			var collisionRest = 100 - discount.CollisionLevel;

			//Get the items not available because the discount applied limit was reached, or collision level by item is bigger than the rest configured to evaluate
			var unavailableItems = discountsApplied.GroupBy(x => x.SubItemGuid).Where(x =>
																						(x.Sum(y => y.CollisionLevel) > collisionRest) || (x.Any(z => z.CollisionLevel == discount.CollisionLevel) || x.Any(z => z.DiscountId == discount.Id))
			)
													   .SelectMany(x => x).Select(x => x.SubItemGuid).ToList();

			// Returns this item's sub-item ids that are still free. A sub-item is taken when its
			// applied collision levels sum past 100 minus this deal's level, when any applied
			// discount has the same level, or when this deal already holds it. Example: level 30
			// leaves 70, and applied levels 40 and 40 sum to 80, so the sub-item is taken. Units
			// already gathered on this active discount are also excluded. discountsApplied must
			// not be null here.
			return item.SubItemsGuid.Where(x => !unavailableItems.Any(y => y == x)).Where(x => !discountItems.Any(y => y.SubitemGuid == x)).ToList();
		}

		/// <summary>
		/// Checks if the item applies to the rule to qualify
		/// </summary>
		/// <returns><c>true</c>, if evaluation was rulesed, <c>false</c> otherwise.</returns>
		/// <param name="item">Item.</param>
		/// <param name="discountsApplied">Discounts applied.</param>
		/// <param name="discount">Discount.</param>
		/// <param name="rule">Rule.</param>
		private static bool RuleEvaluation(CartItem item, List<AppliedDiscount> discountsApplied, DiscountData discount, RuleData rule = null)
		{
			// With no rule, only the per-item use limit is checked.
			var ruleEvaluation = true;

			//if we have a rule then evaluted
			if (rule != null)
			{
				//since the items arent distinct anymore, but items in quantity of 1, now its needed to compare catregotyId instead of itemID
				if (rule.CategoryId != default(int))
				{
					// A set category replaces the item id check. Without a category, the item ids
					// must match.
					ruleEvaluation &= item.CategoryId == rule.CategoryId;
				}
				else
				{
					ruleEvaluation &= item.ItemId == rule.ItemId;
				}

				//consider size if the rule has one
				if (rule.SizeId != default(int))
				{
					// Size must match when the rule sets one. Toppings count paid options above
					// their default: two paid options at quantity 2 with default 1 give 2, which
					// is checked against ToppingRequired.
					ruleEvaluation &= item.SizeId == rule.SizeId;
				}

				//check i that we need toppings on the item
				ruleEvaluation &= item.Options.Where(x => x.AddOnPrice > 0).Sum(x => x.Quantity - x.DefaultQuantity) >= rule.ToppingRequired;
			}

			if (discountsApplied != null)
			{
				// This deal may cover an item at most Quantity times, so quantity 3 with 3 entries
				// already fails.
				ruleEvaluation &= discountsApplied.Count(x => x.DiscountId == discount.Id) < item.Quantity;
			}

			return ruleEvaluation;
		}
	}
}
