/*
 * Drives checkout through AppSession and reads amounts off the rendered screen with regexes of the
 * form: a title, whitespace, the number the render puts before the next element, then "Label: "
 * and the value. Screen.Find returns such a number, so Find(title) + n taps or types n elements
 * further on, which is how fields, switches and topping halves are reached. Most tests reach the
 * payment page as a guest through PickupToCheckout; the first goes by delivery instead, and one
 * signs in partway through.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Orders.Tests
{
    /// <summary>
    /// Checkout from the start: welcome, a store, a pizza in the bag, then the payment page, the
    /// order placed and the saved cards, against the server stand-in.
    /// </summary>
    public class CheckoutTests
    {
        [Fact]
        public void AGuestsDetailsAreCheckedAndContactlessDeliveryFillsTheInstructions()
        {
            using var app = new AppSession();
            app.Tap("DELIVERY");
            app.Tap("TYPE ADDRESS");
            // Typing the text brings up address suggestions, and "123 Main St" is tapped from
            // among them.
            app.Screen.Type("Entry", "123 Main");
            app.Tap("Item: 123 Main St");
            app.Tap("Button: CONFIRM");
            // Choosing House as the building type is what later requires a contact phone and a
            // meeting place.
            app.Screen.Type("Picker", "House");
            app.Tap("Button: CONFIRM");
            app.Tap("Item: 30-45");
            app.Tap("IMMEDIATE ORDER");
            AddPizzaAndCheckOut(app);

            var screen = app.Render();
            Assert.Equal("PaymentDetailPage", app.Page);
            Assert.Matches(@"Subtotal\s+\d+ Label: \$12\.99", screen);
            Assert.Matches(@"Sales Tax\s+\d+ Label: \$1\.51", screen);
            Assert.Matches(@"Delivery Fee\s+\d+ Label: \$2\.99", screen);
            // 12.99 + 1.51 + 2.99.
            Assert.Matches(@"TOTAL\s+\d+ Label: \$17\.49", screen);
            Assert.Contains("Delivery Instructions", screen);

            // A missing last name, then a malformed email, keep the order from being placed.
            Field(app, "First Name", "Ann");
            Field(app, "Email *", "ann@example.com");
            Field(app, "Mobile Phone", "818 555-0101");
            // The button's text shows whether the guest details pass: it stays "Complete your
            // information" until every field is valid.
            Assert.Contains("Button: Complete your information", app.Render());
            Field(app, "Last Name", "Lee");
            Field(app, "Email *", "ann@example");
            Assert.Contains("Button: Complete your information", app.Render());
            Field(app, "Email *", "ann@example.com");
            Assert.Contains("Button: Add a payment method", app.Render());

            // Contactless asks how to be told, and refuses cash.
            app.Screen.Tap(app.Screen.Find("Contactless Delivery") + 1);
            Assert.Equal("ContactlessNotifyDialog", app.Page);
            app.Tap("Call me when you arrive");
            app.Tap("SAVE");
            // The chosen notification text is copied into the instructions entry.
            Assert.Contains("Entry: Call me when you arrive", app.Render());
            app.Tap("CardView: Cash");
            Assert.Contains("Cash payment not available when the contactless option has been selected", app.Render());
            app.Tap("Button: Ok");
            // Tapped again to turn contactless off, so that cash can be added below.
            app.Screen.Tap(app.Screen.Find("Contactless Delivery") + 1);

            // A house needs a contact phone and a meeting place.
            PayCash(app);
            app.Tap("PLACE ORDER");
            Assert.Contains("Please complete the contact phone and meeting place", app.Render());
            app.Tap("Button: Ok");
            Field(app, "Contact Phone", "818 555-0102");
            Field(app, "Meeting Place", "Front door");
            app.Tap("PLACE ORDER");
            app.Screen.Back();

            screen = app.Render();
            Assert.Equal("OrderPlacedPage", app.Page);
            Assert.Contains("ann@example.com", screen);
            Assert.Contains("ESTIMATED DELIVERY", screen);
        }

        [Fact]
        public void APresetOrCustomTipChangesTheTotal()
        {
            using var app = new AppSession();
            PickupToCheckout(app);

            app.Tap("Button: 15%");
            // 15% of the 12.99 subtotal is 1.9485, which rounds to 1.95, and the total becomes
            // 14.22 + 1.95.
            Assert.Equal(("$1.95", "$16.17"), TipAndTotal(app));

            app.Tap("Button: Custom");
            // After Ok the test types again and saves without reopening Custom, so the refusal
            // leaves the custom dialog open.
            app.Screen.Type("Entry", "abc");
            app.Tap("SAVE");
            Assert.Contains("Please enter a valid amount", app.Render());
            app.Tap("Button: Ok");
            app.Screen.Type("Entry", "3");
            app.Tap("SAVE");
            Assert.Equal(("$3.00", "$17.22"), TipAndTotal(app));
            // The Custom button then shows the amount chosen.
            Assert.Contains("Button: $3.00", app.Render());

            app.Tap("Button: No Tip");
            // 14.22 is the pickup total with no tip, that is 12.99 plus 1.23.
            Assert.Equal(("$0.00", "$14.22"), TipAndTotal(app));
        }

        [Fact]
        public void CashIsAddedAndEditedWhileCardsAndTheWalletAreDeclined()
        {
            using var app = new AppSession();
            PickupToCheckout(app);

            app.Tap("CardView: Cash");
            app.Screen.Type("Entry", "20");
            app.Tap("ADD PAYMENT");
            // More cash than the 14.22 due is refused.
            Assert.Contains("The amount entered exceed the balance due", app.Render());
            app.Tap("Button: Ok");
            app.Screen.Type("Entry", "10");
            app.Tap("ADD PAYMENT");
            Assert.Contains("Cash | $10.00", app.Render());
            // 14.22 − 10.00 is left to pay.
            Assert.Equal("$4.22", BalanceDue(app));

            // Tapping the added cash line opens that payment for editing.
            app.Tap("Cash | $10.00");
            app.Screen.Type("Entry", "14.22");
            app.Tap("SAVE");
            Assert.Contains("Cash | $14.22", app.Render());
            // With the whole 14.22 covered, the Balance Due line is not rendered, so BalanceDue
            // gives null.
            Assert.Null(BalanceDue(app));
            app.Tap("Button: Remove");
            // Remove takes the cash payment off, and the full amount is due again.
            Assert.Equal("$14.22", BalanceDue(app));

            // The hosted card page goes to the server's transaction routes; billing declines it.
            app.Tap("CardView: Credit Card");
            Assert.Contains("The card payment was not completed: Declined", app.Render());
            app.Tap("Button: Ok");
            Assert.Equal("PaymentDetailPage", app.Page);
            // A declined card leaves no payment behind.
            Assert.Equal("$14.22", BalanceDue(app));

            // A gift card is typed on the add payment page and charged there; billing declines it.
            app.Tap("CardView: Gift Card");
            app.Tap("ADD PAYMENT");
            Assert.Contains("Complete required fields", app.Render());
            app.Tap("Button: Ok");
            Field(app, "Number *", "6001 0000 0000 0099");
            Field(app, "Code *", "123");
            app.Tap("ADD PAYMENT");
            Assert.Contains("The transaction was declined", app.Render());
            app.Tap("Button: Ok");
            // Back leaves the add payment page and returns to the payment page.
            app.Screen.Back();
            Assert.Equal("$14.22", BalanceDue(app));

            app.Tap("CardView: Google Pay");
            Assert.Contains("No mobile wallet is set up on this device.", app.Render());
            app.Tap("Button: Ok");
            Assert.Equal("$14.22", BalanceDue(app));
        }

        [Fact]
        public void ASignedInUsersOrderIsRefusedForADeclinedCardThenPlacedWithCashAndReordered()
        {
            using var app = new AppSession();
            // Build Your Own with a topping on each half: the free topping covers both, on the
            // server as in the app, so the amount due is the app's total. Onions can take
            // attributes, none chosen.
            app.OpenMenu();
            app.Tap("Tap CategoryTemplate: Pizza");
            app.Tap("Tap DailySpecialTemplate: Build Your Own");
            app.Tap("Tap Grid: Sausage");
            // The elements at these offsets after each topping choose its half; the reorder line
            // at the end shows Sausage on the right and Onions on the left.
            app.Screen.Tap(app.Screen.Find("Tap Grid: Sausage") + 3);
            app.Tap("Tap Grid: Onions");
            app.Screen.Tap(app.Screen.Find("Tap Grid: Onions") + 2);
            app.Tap("Add to cart $10.99");
            app.Tap("NO, THANKS");
            // Tapping the CardView showing 1 opens the bag.
            app.Tap("Tap CardView: 1");
            app.Tap("PROCEED TO CHECKOUT");
            app.Tap("NO, GO TO CHECKOUT");
            // Signing in partway returns straight to the payment page, which then asks for no
            // guest name.
            app.Tap("Label: Login");
            app.LogIn();
            Assert.Equal("PaymentDetailPage", app.Page);
            Assert.DoesNotContain("First Name", app.Render());
            // The total is captured as rendered, so the amount due and the reorder can be compared
            // with it exactly.
            var total = Regex.Match(app.Render(), @"TOTAL\s+\d+ Label: (\$[\d.]+)").Groups[1].Value;

            app.Tap("CardView: Credit Card");
            app.Tap("•••• 1111");
            app.Tap("ADD PAYMENT");
            // The saved card is accepted when it is added and is declined only once the order is
            // placed.
            app.Tap("PLACE ORDER");
            var screen = app.Render();
            Assert.Contains("Unable to place your order", screen);
            Assert.Contains("The payment was declined", screen);
            app.Tap("Button: Ok");

            // The card payment is removed so that cash can cover the order.
            app.Tap("Button: Remove");
            PayCash(app);
            app.Tap("PLACE ORDER");
            app.Screen.Back();
            screen = app.Render();
            Assert.Equal("OrderPlacedPage", app.Page);
            Assert.Contains("demo@example.com", screen);
            Assert.Matches(@"AMOUNT DUE\s+\d+ Label: " + Regex.Escape(total), screen);

            // The order took the cart with it.
            app.Tap("GO TO MENU");
            Assert.Equal("StoreMenuPage", app.Page);
            Assert.DoesNotContain("Tap CardView: 1", app.Render());

            // Once done, its reorder brings the pizza back with its halves.
            app.ServerState.OrdersOf(app.ServerState.UserByEmail("demo@example.com")).First().PlacedUtc = DateTime.UtcNow.AddHours(-1);
            app.Screen.Menu();
            app.Tap("Tap Grid: ORDER HISTORY");
            app.Tap("REORDER");
            screen = app.Render();
            Assert.Contains("| Build Your Own | Medium • Left Half: Onions • Right Half: Sausage |", screen);
            // The reorder's price matches the original total.
            Assert.Contains("Label: " + total, screen);
        }

        [Fact]
        public void ThePlacedOrderShowsItsNumberStoreAndEstimateTakesARatingAndCloses()
        {
            using var app = new AppSession();
            PickupToCheckout(app);
            Field(app, "First Name", "Ann");
            Field(app, "Last Name", "Lee");
            Field(app, "Email *", "ann@example.com");
            Field(app, "Mobile Phone", "818 555-0101");
            PayCash(app);
            app.Tap("PLACE ORDER");

            app.Tap("ENABLE NOTIFICATIONS");
            Assert.Contains("Allow Orders to send you notifications?", app.Render());
            // Allow answers the permission prompt so the page underneath can be read.
            app.Tap("Button: Allow");

            var screen = app.Render();
            Assert.Equal("OrderPlacedPage", app.Page);
            Assert.Matches(@"Order Number: \d+", screen);
            Assert.Contains("Downtown Burbank (100 Main St)", screen);
            // This is the pickup estimate, where the delivery test showed ESTIMATED DELIVERY
            // instead.
            Assert.Matches(@"ESTIMATED PICKUP\s+\d+ Label: 15 - 20 min", screen);

            // Taps the element three after the first star button, which gives a rating before
            // SUBMIT.
            app.Screen.Tap(app.Screen.Find("Button: ☆") + 3);
            app.Tap("SUBMIT");
            Assert.Contains("Thank you for your feedback!", app.Render());

            app.Tap("Button: DONE");
            // DONE ends the flow on the guest welcome page.
            Assert.Equal("WelcomePage", app.Page);
        }

        [Fact]
        public void ASavedCardIsListedAndRemoved()
        {
            using var app = new AppSession();
            app.Tap("LOGIN");
            app.LogIn();
            app.Tap("Payment Methods");
            // The demo user already has a saved card, listed by its last digits and expiry.
            Assert.Contains("•••• 1111 | 12/30", app.Render());

            // The icon beside the card asks for confirmation, and after Yes the page stays open
            // without the card.
            app.Tap("Label: (icon)");
            app.Tap("Button: Yes");
            Assert.Equal("PaymentMethodPage", app.Page);
            Assert.DoesNotContain("1111", app.Render());
        }

        /// <summary>
        /// Leaves a guest on the payment page with one Cheese Pizza for pickup at Downtown Burbank.
        /// </summary>
        static void PickupToCheckout(AppSession app)
        {
            app.OpenMenu();
            AddPizzaAndCheckOut(app);
        }

        /// <summary>
        /// Starts on the store menu and ends on the payment page; "NO, GO TO CHECKOUT" skips the
        /// step shown between the bag and the payment page.
        /// </summary>
        static void AddPizzaAndCheckOut(AppSession app)
        {
            app.Tap("Tap DailySpecialTemplate: Cheese Pizza");
            app.Tap("Add to cart");
            app.Tap("Tap CardView: 1");
            app.Tap("PROCEED TO CHECKOUT");
            app.Tap("NO, GO TO CHECKOUT");
        }


        /// <summary>
        /// Adds cash without typing an amount, so it takes whatever the entry already holds.
        /// </summary>
        static void PayCash(AppSession app)
        {
            app.Tap("CardView: Cash");
            app.Tap("ADD PAYMENT");
        }

        // The entry under a field's title.
        static void Field(AppSession app, string title, string text) => app.Screen.Type(app.Screen.Find(title) + 1, text);

        /// <summary>
        /// When a line is missing, that value comes back as an empty string, not null.
        /// </summary>
        static (string Tip, string Total) TipAndTotal(AppSession app)
        {
            var screen = app.Render();
            return (Regex.Match(screen, @"Label: Tip\s+\d+ Label: (\S+)").Groups[1].Value,
                Regex.Match(screen, @"TOTAL\s+\d+ Label: (\S+)").Groups[1].Value);
        }

        /// <summary>
        /// Unlike TipAndTotal, a missing line gives null here, which the tests read as nothing left
        /// to pay.
        /// </summary>
        static string BalanceDue(AppSession app)
        {
            var match = Regex.Match(app.Render(), @"Balance Due\s+\d+ Label: (\S+)");
            return match.Success ? match.Groups[1].Value : null;
        }
    }
}
