/*
 * Checks CartData's money arithmetic directly, with no app or server: items from the Menu helpers
 * are added, deals are applied, and the item and cart totals are compared with worked figures.
 * AddToCart without a tax list gives items the two taxes seen in the first test (City Tax included
 * in the price, Sales Tax kept out), while an explicit list, even an empty one, replaces them.
 * Total holds prices after discounts plus the included taxes only; the excluded taxes come
 * separately from GetRoundedTaxesOutPrice.
 */
using System.Collections.Generic;
using System.Linq;
using Shared;
using Xunit;
using static Orders.Tests.Menu;

namespace Orders.Tests
{
    public class CartTotalTests
    {
        [Fact]
        public void IncludedTaxesGoIntoEachItemAndExcludedTaxesAreSummedPerTax()
        {
            var cart = CartData.Create();
            var pizza = cart.AddToCart(Customize(Pizza()));
            var wings = cart.AddToCart(Customize(Side(4.50m)));

            Assert.Equal(2, pizza.Taxes.Count);
            // City Tax (5%, included): 14.00 -> 0.70, 4.50 -> 0.225 rounded away from zero.
            Assert.Equal(0.70m, pizza.TaxesInPrice);
            Assert.Equal(14.70m, pizza.TotalPrice);
            Assert.Equal(0.23m, wings.TaxesInPrice);
            // This is 14.00 + 4.50, and the included City Tax is not part of this figure.
            Assert.Equal(18.50m, cart.TotalNoTaxes);
            // This is 18.50 plus the included taxes of 0.70 and 0.23; the Sales Tax is not in
            // Total.
            Assert.Equal(19.43m, cart.Total);

            // Sales Tax (9.5%, excluded): one line for both items, rounded once (1.7575).
            var tax = Assert.Single(cart.TaxesRounded);
            Assert.Equal("Sales Tax", tax.Name);
            // This is 9.5% of 18.50, taken on the prices before the included tax.
            Assert.Equal(1.7575m, cart.GetTaxesOutPrice());
            Assert.Equal(1.76m, cart.GetRoundedTaxesOutPrice());
        }

        [Fact]
        public void ExcludedTaxesAreRoundedOnTheSumNotPerItem()
        {
            var cart = CartData.Create();
            var taxes = new List<TaxData> { new TaxData { TaxId = 1, TaxCodeId = 1, Name = "Sales Tax", Rate = 10m } };
            for (var i = 0; i < 3; i++)
            {
                cart.AddToCart(Customize(Side(0.25m)), taxes);
            }

            // Each item carries 0.025 of tax, and rounding per item would give a multiple of 0.03,
            // so 0.08 can only come from 0.075 rounded once.
            Assert.Equal(0.08m, cart.GetRoundedTaxesOutPrice());
            // The excluded tax stays out of Total, leaving 3 × 0.25.
            Assert.Equal(0.75m, cart.Total);
        }

        [Fact]
        public void DiscountsComeOffBeforeTheTaxesAreWorkedOut()
        {
            var cart = CartData.Create();
            var pizza = cart.AddToCart(Customize(Pizza()));
            cart.AddToCart(Customize(Side(4.50m)));
            var deal = new DiscountData { Id = 1, Name = "2 off", Type = "Amount", Method = "Simple", Amount = 2.00m, Sections = new() };

            Assert.Equal(DiscountResultType.Apply, cart.ApplyDeal(deal).Result);

            Assert.Equal(2.00m, cart.GetDiscountAmount());
            // With the Simple method the whole 2.00 lands on the pizza, and the wings keep their
            // 4.50.
            Assert.Equal(2.00m, cart.GetAppliedDiscounts(pizza.Guid).Single().Discount);
            Assert.Equal(16.50m, cart.TotalNoTaxes);
            // City Tax on 12.00 is 0.60; TotalPrice stays before the discount.
            Assert.Equal(0.60m, pizza.TaxesInPrice);
            Assert.Equal(14.60m, pizza.TotalPrice);
            Assert.Equal(12.60m + 4.73m, cart.Total);
            // Sales Tax on 12.00 + 4.50.
            Assert.Equal(1.57m, cart.GetRoundedTaxesOutPrice());
        }

        [Fact]
        public void APercentDealHandsOutThePennyLostToRounding()
        {
            var cart = CartData.Create();
            for (var i = 0; i < 3; i++)
            {
                cart.AddToCart(Customize(Side(3.33m)), new List<TaxData>());
            }

            var deal = new DiscountData { Id = 2, Name = "10%", Type = "Percent", Method = "SpreadSimple", Amount = 10m, Sections = new() };
            Assert.Equal(DiscountResultType.Apply, cart.ApplyDeal(deal).Result);

            // 0.33 per item, but 10% of 9.99 is 1.00.
            Assert.Equal(1.00m, cart.GetDiscountAmount());
            // This is 9.99 − 1.00, with no taxes because each item got an empty tax list.
            Assert.Equal(8.99m, cart.Total);
        }

        [Fact]
        public void AFixedPriceDealSpreadsTheDifferenceOverItsItems()
        {
            var cart = CartData.Create();
            var pizza = cart.AddToCart(Customize(Pizza()), new List<TaxData>());
            var wings = cart.AddToCart(Customize(Side(4.50m)), new List<TaxData>());
            var deal = new DiscountData
            {
                Id = 3,
                Name = "Pizza and wings for 15",
                Type = "FixedPrice",
                Method = "Package",
                Amount = 15.00m,
                Sections = new()
                {
                    new SectionData { RequiredItems = 1, MaximumGroupings = 1, Rules = new() { new RuleData { ItemId = 1001, QuantityReceived = 1 } } },
                    new SectionData { RequiredItems = 1, MaximumGroupings = 1, Rules = new() { new RuleData { CategoryId = 2, QuantityReceived = 1 } } },
                },
            };

            // Each section takes one item, and both items get a share of the discount below, so
            // the pizza and the wings each filled one section.
            Assert.Equal(DiscountResultType.Apply, cart.ApplyDeal(deal).Result);

            // 3.50 split by price: 14/18.5 and 4.5/18.5, floored to 2.64 and 0.85, plus the lost penny.
            Assert.Equal(2.65m, cart.GetAppliedDiscounts(pizza.Guid).Single().Discount);
            Assert.Equal(0.85m, cart.GetAppliedDiscounts(wings.Guid).Single().Discount);
            // This is 18.50 − 2.65 − 0.85, with no taxes.
            Assert.Equal(15.00m, cart.Total);
        }
    }
}
