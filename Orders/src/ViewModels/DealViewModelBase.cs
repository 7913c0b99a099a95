/*
 * Keeps discounts on the stored cart in step for view models: applying a deal with rank-based
 * reordering, adding and removing active discounts, re-running automatic deals, dropping discounts
 * whose schedules no longer hold, and asking for a buddy card when a deal needs a pin. Each
 * cart-changing method reads StorageServices.Cart, changes it and assigns it back so the change is
 * stored. ApplyDeal drives AddDiscount, which loops over DiscountHandler.TryAddDiscount and may
 * await ValidateBuddyCard and its dialogs. Removals re-run DiscountHandler.EvaluateCurrentCart and
 * then EvaluateAutomaticDeals, which skips discounts listed in SessionServices.RemovedDiscounts.
 */
namespace Orders.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Orders.Services;
    using Orders.Views;
    using Prism.Events;
    using Prism.Navigation;
    using Shared;
    using Xamarin.Forms;

    public class DealViewModelBase : ViewModelBase
    {
        public DealViewModelBase(INavigationService navigationService, IEventAggregator eventAggregator = null, PageMessage pageMessage = PageMessage.None)
            : base(navigationService, eventAggregator, pageMessage: pageMessage)
        {
        }

        protected async Task<DiscountResult> ApplyDeal(DiscountData discount, string promoCode = "")
        {
            CartData cart = this.StorageServices.Cart;

            DiscountResult result = await this.AddDiscount(discount, cart, promoCode: promoCode);
            // Apply, MissBuddyCard and OnlyValidAtMultipleLocations keep the cart as it is; any other
            // failure rebuilds the cart by rank and retries once, and the retried result is what
            // gets returned.
            if (result.Result != DiscountResultType.Apply && result.Result != DiscountResultType.MissBuddyCard && result.Result != DiscountResultType.OnlyValidAtMultipleLocations)
            {
                // verify discounts rank
                List<ActiveDiscount> higherPriority = cart.ActiveDiscounts.Where(x => x.Discount.Rank >= discount.Rank).ToList();
                // Ties go to the higher group because of >=. For example, with cart discounts of
                // rank 5 and 1 and a new rank 3 deal, the rank 5 one is re-added first, then the
                // new deal, then the rank 1 one.
                List<ActiveDiscount> lowerPriority = cart.ActiveDiscounts.Where(x => x.Discount.Rank < discount.Rank).ToList();

                // remove all discounts from cart
                cart.ClearDiscounts();

                // add directly higher priority discounts
                foreach (ActiveDiscount item in higherPriority)
                {
                    // The results of these re-adds are ignored, so a discount that no longer fits
                    // simply stays out of the cart.
                    await this.AddDiscount(item.Discount, cart, item.BuddyCard, item.PromoCode);
                }

                // apply the new discount
                result = await this.AddDiscount(discount, cart, promoCode: promoCode);

                // finally applied lower priority discounts if possible
                foreach (var newItem in lowerPriority)
                {
                    await this.AddDiscount(newItem.Discount, cart, newItem.BuddyCard, newItem.PromoCode);
                }
            }

            // The rebuilt or unchanged cart is stored even when the deal failed, so a rebuild is
            // kept whatever the retry returned.
            this.StorageServices.Cart = cart;

            return result;
        }

        /// <summary>
        /// Automatic deals are re-evaluated whether or not the add succeeded, and the caller only
        /// gets the AddActiveDiscount flag.
        /// </summary>
        protected bool AddDiscountCart(ActiveDiscount activeDiscount)
        {
            CartData cart = this.StorageServices.Cart;

            var result = cart.AddActiveDiscount(activeDiscount);

            this.EvaluateAutomaticDeals(cart);

            this.StorageServices.Cart = cart;

            return result;
        }

        protected void RemoveDiscount(AppliedDiscount appliedDiscount)
        {
            CartData cart = this.StorageServices.Cart;
            // Automatic discounts are removed by discount id, taking out every occurrence; manual
            // ones are removed by instance Guid, taking out just that one.
            if (appliedDiscount.IsAutomatic)
            {
                List<ActiveDiscount> discount = cart.ActiveDiscounts.Where(x => x.Discount.Id == appliedDiscount.DiscountId).ToList();
                if (discount.Count > 0)
                {
                    foreach (ActiveDiscount item in discount)
                    {
                        cart.RemoveActiveDiscount(item);
                    }

                    // Recording the discount here is what stops EvaluateAutomaticDeals from
                    // putting it straight back; it is recorded once even when several occurrences
                    // were removed.
                    SessionServices.RemovedDiscounts.Add(discount.First().Discount);
                }
            }
            else
            {
                ActiveDiscount discount = cart.ActiveDiscounts.FirstOrDefault(x => x.InternalGuid == appliedDiscount.Guid);
                cart.RemoveActiveDiscount(discount);
            }

            // The remaining cart is re-evaluated before automatic deals run, so they see the cart
            // without the removed discount.
            DiscountHandler.EvaluateCurrentCart(cart);

            this.EvaluateAutomaticDeals(cart);

            this.StorageServices.Cart = cart;
        }

        protected void RemoveActiveDiscount(ActiveDiscount discount)
        {
            CartData cart = this.StorageServices.Cart;
            ActiveDiscount found = cart.ActiveDiscounts.FirstOrDefault(x => x.InternalGuid == discount.InternalGuid);
            cart.RemoveActiveDiscount(found);

            DiscountHandler.EvaluateCurrentCart(cart);

            this.EvaluateAutomaticDeals(cart);

            this.StorageServices.Cart = cart;
        }

        protected void EvaluateAutomaticDeals(CartData cart)
        {
            // If GetAutomaticDiscounts returns null, the null-conditional passes null on to the
            // handler rather than an empty sequence.
            var automaticDiscounts = this.SessionServices.GetAutomaticDiscounts()?.Where(x => !SessionServices.RemovedDiscounts.Any(y => y.Id == x.Id));

            DiscountHandler.EvaluateAutomaticDeals(automaticDiscounts, cart);
        }

        protected bool VerifyDiscountSchedules()
        {
            var activeDiscounts = StorageServices.Cart.ActiveDiscounts.Where(x => x.Discount.Schedules != null && x.Discount.Schedules.Count > 0);
            // Expired discounts are collected first and removed afterwards; each removal re-reads
            // and re-stores the cart and re-runs automatic deals.
            var forRemoval = new List<ActiveDiscount>();
            foreach (var item in activeDiscounts)
            {
                if (!DiscountHandler.ScheduleIsValid(item.Discount))
                {
                    forRemoval.Add(item);
                }
            }

            var result = forRemoval.Count == 0;

            foreach (var item in forRemoval)
            {
                RemoveActiveDiscount(item);
            }

            if (!result)
            {
                // The alert is not awaited, so the method returns false without waiting for it to
                // close.
                DialogServices.DisplayAlertAsync(string.Empty, "Some discounts applied are not longer valid and have been removed", DefaultErrorOkButton);
            }

            return result;
        }

        /// <summary>
        /// Returns the first pass's outcome. When ApplyContinuously is set, further passes add more
        /// occurrences until one fails or goes over the limit, and those extra passes never change
        /// the returned result.
        /// </summary>
        private async Task<DiscountResult> AddDiscount(DiscountData discount, CartData cart, CardData savedBuddyCard = null, string promoCode = "")
        {
            DiscountResult discountResult = null;

            // boolean variable control for apply continuosly
            var applyContinuosly = discount.ApplyContinuously;
            var firstTime = true;

            // if apply continuosly loop until fail or not multiple
            do
            {
                // try to apply discount
                DiscountResult result = DiscountHandler.TryAddDiscount(discount, cart, promoCode: promoCode, savedBuddyCard: savedBuddyCard);
                if (result.Result == DiscountResultType.Apply)
                {
                    // validate if discout should be applied by asking for buddyCard and pin
                    if (discount.IsPinRequired && result.ActiveDiscount.BuddyCard == null)
                    {
                        BuddyCardResult resultCard = await this.ValidateBuddyCard();
                        if (!resultCard.Success)
                        {
                            // ApplyDeal treats this result as final and does not rebuild the cart.
                            // On a later pass the occurrences added earlier stay in the cart.
                            return new DiscountResult(DiscountResultType.MissBuddyCard, "No Buddy Card was selected");
                        }

                        result.ActiveDiscount.BuddyCard = resultCard.Card;
                    }

                    // activate discount on cart to allow multiples otherwise ocurrence with same discounts don't work
                    cart.ActivateDiscount(result.ActiveDiscount);

                    // verify amount discounted
                    if (!cart.AddActiveDiscount(result.ActiveDiscount))
                    {
                        if (firstTime)
                        {
                            // A first-pass Inapplicable makes ApplyDeal rebuild the cart by rank
                            // and try again.
                            return new DiscountResult(DiscountResultType.Inapplicable, "Attempt to add an item greater than discount price");
                        }

                        // A later pass over the limit ends the loop; the passes before it remain
                        // in the cart and the first Ok stands.
                        break;
                    }

                    if (firstTime)
                    {
                        discountResult = new DiscountResult(DiscountResultType.Apply, "The deal was applied successfully");
                    }
                }
                else
                {
                    if (firstTime)
                    {
                        return new DiscountResult(result.Result, result.Message);
                    }
                    else
                    {
                        // if not the first time and discount return and Error then exit loop
                        applyContinuosly = false;
                    }
                }

                // Any pass that reaches here has succeeded or ended the loop, so discountResult is
                // already set when the loop exits.
                firstTime = false;
            } while (applyContinuosly);

            return discountResult;
        }

        /// <summary>
        /// Signed-in users choose from their saved cards, and the result is (false, null) if the
        /// cards cannot be fetched. Others are asked to enter a card.
        /// </summary>
        protected async Task<BuddyCardResult> ValidateBuddyCard()
        {
            // default result
            BuddyCardResult resultCard = new BuddyCardResult(false, null);

            if (ViewModelBase.IsUserSigned())
            {
                // get cards for user if has login
                AsyncResult<List<CardData>> result = await ExecuteBlocking(this.AccountServices.GetCards, StorageServices.UserGuid);
                if (result.Succeeded)
                {
                    var userCards = result.Result;

                    // imposible scenario, better take care than sorry
                    if (userCards.Count == 0)
                    {
                        return await AskForBuddyCard();
                    }

                    var cartCards = StorageServices.Cart.GetBuddyCardsInCart();
                    foreach (var card in userCards)
                    {
                        // if card more than once subtract others from remaining card
                        if (cartCards.Any(x => x.Number == card.Number))
                        {
                            // UsesRemaining is lowered on the fetched copies only for display in
                            // the picker. For example, a card with 3 uses that is already on the
                            // cart twice is shown with 1.
                            card.UsesRemaining -= cartCards.Count(x => x.Number == card.Number);
                        }
                    }

                    return await new SelectBuddyCardDialog().ChooseCard(userCards);
                }
            }
            else
            {
                return await AskForBuddyCard();
            }

            // cards could not be retrieved
            return resultCard;
        }

        /// <summary>
        /// Passing false to Validate is kept as is; the dialog's answer is returned unchanged.
        /// </summary>
        private async Task<BuddyCardResult> AskForBuddyCard()
        {
            return await new AddBuddyCardDialog().Validate(false);
        }
    }
}
