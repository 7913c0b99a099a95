/*
 * Drives a customised pizza through its commands and checks the option price (ConfiguratorPrice),
 * the line subtotal and group validity after each step. Each test tunes an option group from the
 * Menu helpers, and Customize wraps the item for editing. Expected values are written as sums of
 * option prices, showing which extras are charged, free or credited at the selected size.
 */
using System.Linq;
using Shared;
using Xunit;
using static Orders.Tests.Menu;

namespace Orders.Tests
{
    public class ItemPriceTests
    {
        [Fact]
        public void ExtrasUseTheFreeOptionFirstThenCreditsFromRemovedDefaults()
        {
            var pizza = Customize(Pizza(Toppings()));

            // The item opens at Large, so Large prices apply until the size changes.
            Assert.Equal(Large, pizza.SelectedSize.Id);
            Assert.Equal(14.00m, pizza.Subtotal);

            // The free topping goes to the dearer extra: Olives 1.50 free, Mushrooms 1.20 paid.
            pizza.Find<QuantityOption>("Olives").AddAmountCommand.Execute(null);
            pizza.Find<QuantityOption>("Mushrooms").AddAmountCommand.Execute(null);
            Assert.Equal(1.20m, pizza.ConfiguratorPrice);

            // Taking off the default Pepperoni gives its remove price (0.75) as credit.
            pizza.Find<QuantityOption>("Pepperoni").SubAmountCommand.Execute(null);
            // 1.20 paid less 0.75 credit gives 0.45.
            Assert.Equal(0.45m, pizza.ConfiguratorPrice);

            pizza.AddAmountCommand.Execute(null);
            // Quantity 2 doubles the base plus options: (14.00 + 0.45) × 2 = 28.90.
            Assert.Equal((14.00m + 0.45m) * 2, pizza.Subtotal);

            // Another size prices the item and its options by that size.
            pizza.SizeSelectCommand.Execute(pizza.Sizes.First(x => x.Id == Small));
            // At Small, Olives (1.00) is still the free one and Mushrooms costs 0.80, with a 0.50
            // Pepperoni credit: 10.30 × 2 = 20.60.
            Assert.Equal((10.00m + 0.80m - 0.50m) * 2, pizza.Subtotal);
        }

        [Fact]
        public void PriceDeductionsApplyFromTheNthExtraOfTheSize()
        {
            var toppings = Toppings();
            toppings.FreeOptions = 0;
            // No free option this time, and a 0.50 deduction at Large from the third chosen child
            // on; Small has no entry.
            toppings.PriceDeductions = new() { new PriceDeductionData { SizeId = Large, NumberOfChildren = 3, Deduction = 0.50m } };
            var pizza = Customize(Pizza(toppings));

            pizza.Find<QuantityOption>("Olives").AddAmountCommand.Execute(null);
            Assert.Equal(1.50m, pizza.ConfiguratorPrice);

            // Pepperoni (default) is the first child, so Mushrooms is the third.
            pizza.Find<QuantityOption>("Mushrooms").AddAmountCommand.Execute(null);
            Assert.Equal(1.50m + 1.20m - 0.50m, pizza.ConfiguratorPrice);

            pizza.SizeSelectCommand.Execute(pizza.Sizes.First(x => x.Id == Small));
            // Small has no deduction entry, so both extras are charged in full: 1.00 + 0.80 =
            // 1.80.
            Assert.Equal(1.00m + 0.80m, pizza.ConfiguratorPrice);
        }

        [Fact]
        public void ALightPortionClearedByAnotherChoiceNoLongerCountsTowardTheGroup()
        {
            var toppings = Toppings();
            toppings.FreeOptions = 0;
            // The group allows one choice, and the option at index 1 offers a light portion.
            toppings.MaximumOptions = 1;
            toppings.Options[1].LightOption = LightOption.Light;
            var pizza = Customize(Pizza(toppings));

            var olives = pizza.Find<QuantityOption>("Olives");
            olives.AddAmountCommand.Execute(null);
            olives.SubAmountCommand.Execute(null);
            // After one add and one step down, the expected price still holds Olives' 1.50, less a
            // 0.75 deduction.
            Assert.Equal(1.50m - 0.75m, pizza.ConfiguratorPrice);

            // With one choice allowed, Mushrooms clears the light Olives.
            pizza.Find<QuantityOption>("Mushrooms").AddAmountCommand.Execute(null);
            // Mushrooms' 1.20 takes the place of Olives' 1.50 while the 0.75 deduction stays. The
            // group is valid with its single choice.
            Assert.Equal(1.20m - 0.75m, pizza.ConfiguratorPrice);
            Assert.True(pizza.IsConfigurationValid());
        }

        [Fact]
        public void ARequiredGroupNeedsOneChoiceAndASingleChoiceReplacesTheOther()
        {
            var sauces = Group(200, "Sauce", 0, 1,
                Option(201, "Tomato", "OptionSelector", 0, 0),
                Option(202, "BBQ", "OptionSelector", 0.50m, 0.75m));
            sauces.RequireSelection = true;
            var pizza = Customize(Pizza(sauces));
            var group = pizza.Groups.Single();

            // RequireSelection with nothing chosen marks the group Required and names it as the
            // next group to fix.
            Assert.True(group.InvalidGroup);
            Assert.Equal("Required", group.InvalidDescription);
            Assert.Equal("Sauce", pizza.NextInvalidGroup);
            Assert.False(pizza.IsConfigurationValid());

            pizza.Find<UniqueSelectionOption>("Tomato").SelectOptionCommand.Execute(null);
            pizza.Find<UniqueSelectionOption>("BBQ").SelectOptionCommand.Execute(null);

            // Only one option in this group can be selected, so choosing BBQ deselects Tomato.
            Assert.False(pizza.Find<UniqueSelectionOption>("Tomato").IsSelected);
            Assert.Equal("BBQ", group.Summary);
            Assert.False(pizza.HasInvalidGroup);
            Assert.True(pizza.IsConfigurationValid());
            // BBQ's second price, 0.75, is the one charged at the Large default size.
            Assert.Equal(0.75m, pizza.ConfiguratorPrice);
        }

        [Fact]
        public void GoingOverTheGroupMaximumMakesTheItemInvalid()
        {
            var pizza = Customize(Pizza(Toppings()));
            var olives = pizza.Find<QuantityOption>("Olives");

            olives.AddAmountCommand.Execute(null);
            olives.AddAmountCommand.Execute(null);
            Assert.True(pizza.IsConfigurationValid());

            // Two Olives pass and a third fails under a limit of 3, because the default Pepperoni
            // counts as well: 3 + 1 = 4.
            olives.AddAmountCommand.Execute(null);
            var group = pizza.Groups.Single();
            Assert.True(group.InvalidGroup);
            Assert.Equal("Reduce total quantity to 3 or less", group.InvalidDescription);
            Assert.False(pizza.IsConfigurationValid());

            olives.SubAmountCommand.Execute(null);
            Assert.True(pizza.IsConfigurationValid());
        }

        [Theory]
        [InlineData(PricingSchemeEnum.UseLeastExpensiveOptionOrSide, 1.00)]
        [InlineData(PricingSchemeEnum.UseMoreExpensiveOptionOrSide, 2.00)]
        public void AToppingOnOneHalfCostsHalfOrWholeByPricingScheme(PricingSchemeEnum scheme, decimal halfPrice)
        {
            var bacon = Option(301, "Bacon", "SplitQuantitySelector", 1.50m, 2.00m);
            bacon.PricingSchemeEnum = scheme;
            var pizza = Customize(Pizza(Group(300, "Halves", 0, 4, bacon)));
            var option = pizza.Find<SplitQuantityOption>("Bacon");

            option.AddAmountCommand.Execute(null);
            Assert.Equal(SplitOption.Whole, option.SelectedSplitOption);
            // One add selects the whole pizza and charges Bacon's Large price, 2.00.
            Assert.Equal(2.00m, pizza.ConfiguratorPrice);

            option.SelectSplitOptionCommand.Execute(SplitOption.Left);
            Assert.Equal(0.5, option.GetQuantity());
            // On one half the quantity is 0.5. The least-expensive scheme charges half, 1.00; the
            // more-expensive scheme charges the whole 2.00.
            Assert.Equal(halfPrice, pizza.ConfiguratorPrice);
        }

        [Fact]
        public void AdvancedHalfAndHalfPricesTheAverageOfBothSides()
        {
            var pizza = Customize(Pizza(Group(300, "Halves", 0, 4, Option(301, "Bacon", "SplitQuantitySelector", 1.50m, 2.00m))));
            var option = pizza.Find<SplitQuantityOption>("Bacon");

            option.UpdateAttributes(new AttributesConfigureResult(true, true, LightOption.Normal, new()));
            // Separate halves start with 1 on each side, priced as one whole Bacon, 2.00.
            Assert.Equal(1, option.LeftQuantity);
            Assert.Equal(1, option.RightQuantity);
            Assert.Equal(2.00m, pizza.ConfiguratorPrice);

            option.AddHalfQuantityCommand.Execute(true);
            Assert.Equal(1.5, option.GetQuantity());
            // The side chosen by true goes to 2 and the other stays at 1. Quantity is (2 + 1) / 2
            // = 1.5, and the price is 1.5 × 2.00 = 3.00.
            Assert.Equal(3.00m, pizza.ConfiguratorPrice);

            // Both sides back to zero leave advanced mode.
            option.SubHalfQuantityCommand.Execute(true);
            option.SubHalfQuantityCommand.Execute(true);
            option.SubHalfQuantityCommand.Execute(false);
            Assert.False(option.IsAdvanceHalfAndHalfEnabled);
            Assert.False(option.IsUsed);
            Assert.Equal(0m, pizza.ConfiguratorPrice);
        }
    }
}
