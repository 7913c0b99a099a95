/*
 * Checks which DiscountResultType a deal gets against a cart. Each test pairs a fresh cart from
 * the Menu helpers with the plain deal from Deal, adds one rule, and reads the result.
 * DiscountHandler.TryAddDiscount is used where only the verdict matters. CartData.ApplyDeal is
 * used where uses must build up on one cart, so its second call sees the first.
 */
using System;
using System.Collections.Generic;
using Shared;
using Xunit;
using static Orders.Tests.Menu;

namespace Orders.Tests
{
    public class DiscountHandlerTests
    {
        /// <summary>
        /// A new cart on every call, so uses recorded in one test never reach another.
        /// </summary>
        static CartData PizzaAndWings()
        {
            var cart = CartData.Create();
            cart.AddToCart(Customize(Pizza()));
            cart.AddToCart(Customize(Side(4.50m)));
            return cart;
        }

        /// <summary>
        /// A simple 1.00-off deal with no sections, so only the rule a test adds can refuse it.
        /// </summary>
        static DiscountData Deal(int id = 1) =>
            new DiscountData { Id = id, Name = "Deal", Type = "Amount", Method = "Simple", Amount = 1.00m, Sections = new() };

        [Theory]
        [InlineData(0, DiscountResultType.Apply)]
        [InlineData(1, DiscountResultType.NotAllow)]
        public void AScheduledDealAppliesOnlyOnItsDays(int dayOffset, DiscountResultType expected)
        {
            // Offset 0 flags only today and offset 1 only tomorrow, so one schedule gives Apply or
            // NotAllow. The window is a whole day on a fixed past date, and Apply is still
            // expected, so the date part plays no role.
            var day = DateTime.Today.AddDays(dayOffset).DayOfWeek;
            var deal = Deal();
            deal.Schedules = new List<DiscountScheduleData>
            {
                new DiscountScheduleData
                {
                    Sunday = day == DayOfWeek.Sunday,
                    Monday = day == DayOfWeek.Monday,
                    Tuesday = day == DayOfWeek.Tuesday,
                    Wednesday = day == DayOfWeek.Wednesday,
                    Thursday = day == DayOfWeek.Thursday,
                    Friday = day == DayOfWeek.Friday,
                    Saturday = day == DayOfWeek.Saturday,
                    TimeFrom = new DateTime(2000, 1, 1, 0, 0, 0),
                    TimeTo = new DateTime(2000, 1, 1, 23, 59, 59, 999),
                },
            };

            Assert.Equal(expected, DiscountHandler.TryAddDiscount(deal, PizzaAndWings()).Result);
        }

        [Theory]
        [InlineData(18.50, DiscountResultType.Apply)]
        [InlineData(18.51, DiscountResultType.NotAllow)]
        public void ADealNeedsTheSubtotalItAsksFor(decimal requirement, DiscountResultType expected)
        {
            var deal = Deal();
            // 18.50 passes and 18.51 is refused. So the cart totals 18.50, and a requirement equal
            // to the total is met.
            deal.SubtotalRequirement = requirement;

            var result = DiscountHandler.TryAddDiscount(deal, PizzaAndWings());

            Assert.Equal(expected, result.Result);
            if (expected == DiscountResultType.NotAllow)
            {
                Assert.StartsWith("Order total must be", result.Message);
            }
        }

        [Fact]
        public void ADealStopsAtItsMaximumUses()
        {
            var cart = PizzaAndWings();
            var deal = Deal();
            deal.MaxUses = 1;

            Assert.Equal(DiscountResultType.Apply, cart.ApplyDeal(deal).Result);
            // MaxUses 1 refuses the second use and adds nothing to the cart, so one active
            // discount remains.
            Assert.Equal(DiscountResultType.NotAllow, cart.ApplyDeal(deal).Result);
            Assert.Single(cart.ActiveDiscounts);
        }

        [Fact]
        public void APromoCodeStopsWhenItsCampaignUsesAreSpent()
        {
            var cart = PizzaAndWings();
            var deal = Deal();
            deal.IsPromoCode = true;
            deal.CampaignId = 7;
            deal.CampaignUsesRemaining = 1;

            Assert.Equal(DiscountResultType.Apply, cart.ApplyDeal(deal, "SAVE1").Result);
            Assert.Equal(new[] { "SAVE1" }, cart.GetPromoCodesApplied());
            // With one campaign use left, the first use records its code. The repeat is reported
            // as PromoCodeExceeded, not NotAllow.
            Assert.Equal(DiscountResultType.PromoCodeExceeded, cart.ApplyDeal(deal, "SAVE1").Result);
        }

        [Theory]
        [InlineData(true, DiscountResultType.Wizard)]
        [InlineData(false, DiscountResultType.NotAllow)]
        public void ADealMissingItsItemsOpensTheWizardOnlyForAPackage(bool isPackage, DiscountResultType expected)
        {
            var cart = CartData.Create();
            cart.AddToCart(Customize(Pizza()));
            var deal = Deal();
            deal.Method = "Package";
            deal.IsPackage = isPackage;
            deal.Sections = new()
            {
                new SectionData { RequiredItems = 1, MaximumGroupings = 1, Rules = new() { new RuleData { ItemId = 1001, QuantityReceived = 1 } } },
                new SectionData { RequiredItems = 1, MaximumGroupings = 1, Rules = new() { new RuleData { CategoryId = 2, QuantityReceived = 1 } } },
            };

            // With only the pizza, not every section is met, so a package opens the wizard and any
            // other deal is refused. Once the side is added, both sections match, one discount
            // item each.
            Assert.Equal(expected, DiscountHandler.TryAddDiscount(deal, cart).Result);

            cart.AddToCart(Customize(Side(4.50m)));
            var result = DiscountHandler.TryAddDiscount(deal, cart);
            Assert.Equal(DiscountResultType.Apply, result.Result);
            Assert.Equal(2, result.ActiveDiscount.DiscountItems.Count);
        }

        [Fact]
        public void APromoCodeSectionThatFallsShortLeavesNoItemsOnTheDeal()
        {
            var deal = Deal();
            deal.IsPromoCode = true;
            deal.Sections = new()
            {
                new SectionData { RequiredItems = 2, MaximumGroupings = 2, Rules = new() { new RuleData { ItemId = 1001, QuantityReceived = 1 } } },
                new SectionData { RequiredItems = 1, MaximumGroupings = 1, Rules = new() { new RuleData { CategoryId = 2, QuantityReceived = 1 } } },
            };

            // The first section wants two matches and gets one, yet the promo code still applies.
            // Only the other section's item is kept.
            var result = DiscountHandler.TryAddDiscount(deal, PizzaAndWings(), promoCode: "WINGS");
            Assert.Equal(DiscountResultType.Apply, result.Result);
            Assert.Single(result.ActiveDiscount.DiscountItems);
        }

        [Fact]
        public void ADealOnAnEmptyCartAsksForItemsFirst()
        {
            // An empty cart asks for the wizard even for this simple non-package deal, unlike the
            // refusal above when the cart held items.
            Assert.Equal(DiscountResultType.Wizard, DiscountHandler.TryAddDiscount(Deal(), CartData.Create()).Result);
        }
    }
}
