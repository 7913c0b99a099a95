/*
 * Drives the app end to end through an AppSession: each test taps and types on the rendered
 * screen, reads the rendered text back and checks the current page name, the navigation stack and
 * the session's server data. The static helpers at the end walk the shared routes: welcome page to
 * a store menu for delivery or pickup, adding an item by category and option taps, submitting a
 * promo code, and completing the pizza-and-soda deal wizard. Some tests change the seeded server
 * data before signing in or browsing, so the app loads the changed data. Each test creates and
 * disposes its own session.
 */
extern alias srv;
using System.Linq;
using Orders.Host;
using Xamarin.Forms;
using Xunit;
using Server = srv::Orders.Server;

namespace Orders.Tests
{
    /// <summary>
    /// The cart and what hangs off it (cart upsell, promo code, deals, deal wizard, buddy cards,
    /// rewards), each reached from the start by taps and typing against the server stand-in.
    /// </summary>
    public class CartTests
    {
        [Fact]
        public void TheCartShowsItsLinesAndTotalsEditsAndRemovesALineAndAsksForTheDeliveryMinimum()
        {
            using var app = new AppSession();
            // Delivery is used here because only this route brings the delivery fee and the
            // delivery minimum into the cart.
            DeliveryMenu(app);
            AddItem(app, "Drinks", "Soda", "Tap Grid: Cola");
            // The cart button on the store menu opens the cart page.
            app.Tap("Tap CardView");

            var cart = app.Render();
            Assert.Contains("Soda | Regular, Cola | $1.99", cart);
            Assert.Contains("Delivery Fee:", cart);
            Assert.Contains("$2.99", cart);
            // Soda $1.99 plus the $2.99 delivery fee plus $0.47 tax gives the $5.45 total checked
            // next.
            Assert.Contains("$0.47", cart);
            Assert.Contains("$5.45", cart);

            // Tapping a cart line reopens the customiser on that line, and Add to cart saves the
            // change back onto the same line.
            app.Tap("Tap OrderDetailItemTemplate: 1 | Soda");
            app.Tap("Item: Large");
            app.Tap("Add to cart");
            Assert.Contains("Soda | Large, Cola | $2.49", app.Render());
            // With the line at $2.49 the total becomes $6.00; the fee is unchanged, so only the
            // line price and its tax moved.
            Assert.Contains("$6.00", app.Render());

            app.Tap("PROCEED TO CHECKOUT");
            // Checkout is stopped here because the order is below the delivery minimum; Cancel
            // must leave the user on the cart.
            Assert.Contains("Your order is $4.00 short of meeting the delivery minimum", app.Render());
            app.Tap("Button: Cancel");
            Assert.Equal("OrderDetailPage", app.Page);

            app.Tap("PROCEED TO CHECKOUT");
            // Accepting the shortfall adds it to the order and moves on to the upsell page before
            // payment.
            app.Tap("Button: Add $4.00");
            Assert.Equal("CartUpSellPage", app.Page);
            app.Tap("NO, GO TO CHECKOUT");
            Assert.Equal("PaymentDetailPage", app.Page);

            // Going back from payment returns to the cart, which must now show the raised amounts.
            // Checkout then goes straight to payment with no second minimum prompt and no upsell.
            app.Screen.Back();
            cart = app.Render();
            Assert.Contains("$6.99", cart);
            Assert.Contains("$10.00", cart);
            app.Tap("PROCEED TO CHECKOUT");
            Assert.Equal("PaymentDetailPage", app.Page);

            app.Screen.Back();
            // Removing the only line empties the cart, so the app goes back to the store menu and
            // hides the checkout button.
            app.Tap("Label: Remove");
            Assert.Equal("StoreMenuPage", app.Page);
            Assert.DoesNotContain("PROCEED TO CHECKOUT", app.Render());
        }

        [Fact]
        public void TheCartUpSellOpensTheCustomiserForAnOfferedItem()
        {
            using var app = new AppSession();
            PickupMenu(app);
            AddItem(app, "Pizza", "Cheese Pizza");
            app.Tap("Tap CardView");
            // A pickup order has no delivery minimum, so checkout goes directly to the upsell
            // page.
            app.Tap("PROCEED TO CHECKOUT");

            var upsell = app.Render();
            Assert.Contains("You might also enjoy", upsell);
            Assert.Contains("Drinks", upsell);
            app.Tap("Tap CardView: Garlic Knots");
            Assert.Equal("CustomizerPage", app.Page);
            app.Tap("Add to cart");

            Assert.Equal("OrderDetailPage", app.Page);
            Assert.Contains("Garlic Knots | Regular", app.Render());
            // The upsell item is added as a second line, not merged into the pizza line.
            Assert.Contains("2 items", app.Render());
        }

        [Fact]
        public void APromoCodeAppliesItsDiscountAndUnknownOrUsedUpCodesShowTheServersMessage()
        {
            using var app = new AppSession();
            PickupMenu(app);
            AddItem(app, "Pizza", "Cheese Pizza");
            app.Tap("Tap CardView");

            // SubmitCode opens the code dialog from the cart. After each error, Ok leaves that
            // dialog open, so the next SubmitCode types into it again.
            SubmitCode(app, "NOPE");
            Assert.Contains("The coupon code supplied is not applicable or incorrect", app.Render());
            app.Tap("Button: Ok");

            // The seeded code is changed on the server between submissions. Each submission is
            // checked against the current use count: zero gives the used-up message, and 100 lets
            // it reach the order-total rule.
            var save5 = app.ServerState.Seed.Codes.First(x => x.Code == "SAVE5");
            save5.UsesRemaining = 0;
            SubmitCode(app, "SAVE5");
            Assert.Contains("The code entered has already been used", app.Render());
            app.Tap("Button: Ok");

            save5.UsesRemaining = 100;
            SubmitCode(app, "SAVE5");
            Assert.Contains("Order total must be $15.00 or greater", app.Render());
            app.Tap("Button: Ok");
            // Back closes the code dialog so that another item can be added from the cart's upsell
            // strip.
            app.Screen.Back();
            Assert.Equal("OrderDetailPage", app.Page);

            // Adding Garlic Knots raises the order to at least the $15.00 minimum that SAVE5
            // demands, so the same code now applies $5.00.
            app.Tap("Tap UpSellItemTemplate: Garlic Knots");
            app.Tap("Add to cart");
            SubmitCode(app, "SAVE5");
            var cart = app.Render();
            Assert.Equal("OrderDetailPage", app.Page);
            Assert.Contains("SAVE5", cart);
            Assert.Contains("You Saved:", cart);
            Assert.Contains("$5.00", cart);
            Assert.DoesNotContain("There is no active offer code", cart);
        }

        [Fact]
        public void TheDealsPageListsDealsAndRewardsAppliesASimpleDealAndShowsWhyADealIsRefused()
        {
            using var app = new AppSession();
            // The extra deal goes into the seed before sign-in so that it is listed on the deals
            // page. It takes $6 off each item and is applied continuously.
            app.ServerState.Seed.Discounts.Add(new Shared.DiscountData { Id = 5, Name = "$6 off each item", DisplayOrder = 9, Type = "Amount", Method = "Simple", Amount = 6, Rank = 1, CollisionLevel = 50, ApplyContinuously = true, Schedules = new(), Sections = new() });
            app.SignIn();
            PickupMenu(app);
            AddItem(app, "Pizza", "Cheese Pizza");
            app.Tap("Toolbar: Deals");

            var deals = app.Render();
            // Find returns a positive position when the text is shown. The range check therefore
            // means Free Soda is listed, and listed no later than the 10% deal.
            Assert.InRange(app.Screen.Find("Free Soda"), 1, app.Screen.Find("10% off any pizza"));
            Assert.Contains("Medium pizza + soda $12 | A medium pizza and a soda for $12", deals);
            Assert.Contains("Buddy Card $3 off", deals);
            // The element two places after a deal's title is the one tapped to apply it; the same
            // offset is used for every deal below.
            app.Screen.Tap(app.Screen.Find("10% off any pizza") + 2);

            Assert.Equal("OrderDetailPage", app.Page);
            // Applying a deal removes the deals page from the stack and lands on the cart.
            Assert.Equal("StoreMenuPage OrderDetailPage", Pages(app));
            Assert.Contains("You Saved:", app.Render());
            // Ten percent of the $12.99 Cheese Pizza is $1.299, shown as $1.30.
            Assert.Contains("$1.30", app.Render());

            app.Tap("Toolbar: Deals");
            app.Screen.Tap(app.Screen.Find("Free Soda | A soda on us") + 2);
            // Free Soda needs a soda in the cart. With only a pizza the deal is refused and the
            // deals page stays open.
            Assert.Contains("Please make sure you have added the required items to your cart", app.Render());
            app.Tap("Button: Ok");
            Assert.Equal("DealsPage", app.Page);

            // A deal applied again and again stops at an item that costs less than its discount;
            // the pass before it stays applied.
            app.Screen.Back();
            app.Tap("Tap UpSellItemTemplate: Garlic Knots");
            app.Tap("Add to cart");
            app.Tap("Toolbar: Deals");
            app.Screen.Tap(app.Screen.Find("$6 off each item") + 2);
            Assert.Equal("OrderDetailPage", app.Page);
            Assert.Contains("Tap Grid: $6.00", app.Render());
            // The $6 deal takes $6.00 off the $12.99 pizza and stops at the $4.99 Garlic Knots.
            // Added to the earlier $1.30, the saving is $7.30.
            Assert.Contains("$7.30", app.Render());
        }

        [Fact]
        public void TheDealWizardPutsTheDealAndItsItemsInTheCartFromTheBannerTheDealsAndACartReward()
        {
            using var app = new AppSession();
            app.SignIn();
            PickupMenu(app);

            // The menu banner opens the deal wizard directly; the deals page and a cart reward
            // reach the same wizard below.
            app.Tap("Tap Image: File: banner_pizza_soda_deal.png");
            CompleteWizard(app);
            // After the wizard the stack must be just the menu and the cart, with no wizard or
            // deals page left behind.
            Assert.Equal("StoreMenuPage OrderDetailPage", Pages(app));
            Assert.Contains("Medium pizza + soda $12", app.Render());
            Assert.Contains("2 items", app.Render());

            app.Tap("Toolbar: Deals");
            app.Tap("SELECT DEAL");
            CompleteWizard(app);
            Assert.Equal("StoreMenuPage OrderDetailPage", Pages(app));
            // Each wizard run adds one pizza and one soda: two items per run, so 2, 4 and then 6.
            Assert.Contains("4 items", app.Render());

            // The element just after the reward's name in the cart starts the reward's wizard.
            app.Screen.Tap(app.Screen.Find("Pizza & Soda $10") + 1);
            CompleteWizard(app);
            Assert.Equal("StoreMenuPage OrderDetailPage", Pages(app));
            Assert.Contains("6 items", app.Render());
            Assert.Contains("Remove | Pizza & Soda $10", app.Render());
        }

        [Fact]
        public void BuddyCardsAreListedShownAsQrRemovedActivatedAndUsedForAPinDeal()
        {
            using var app = new AppSession();
            app.SignIn();
            app.Tap("Buddy Card");
            Assert.Contains("6001 0000 0000 0001", app.Render());

            app.Tap("Tap BuddyCardTemplate");
            Assert.Equal("QrViewerDialog", app.Page);
            // The page is read through Invoke so that the check runs on the UI thread. The Qr
            // image must hold a generated stream image.
            Assert.True(HeadlessPlatform.Invoke(() => app.Screen.CurrentPage.FindByName<Image>("Qr").Source is StreamImageSource));
            app.Tap("Button: Close");

            // The card is removed first so that it can be added again through the form.
            app.Tap("Swipe: DELETE");
            Assert.DoesNotContain("6001 0000 0000 0001", app.Render());

            app.Tap("ADD NEW");
            app.Screen.Type("Enter number", "6001 0000 0000 0001");
            app.Screen.Type("Enter pin", "9999");
            app.Tap("Button: ADD BUDDY CARD");
            Assert.Contains("The card number or PIN is not valid", app.Render());
            app.Tap("Button: Ok");
            // The wrong PIN is replaced by typing into the field that follows the PIN label.
            app.Screen.Type(app.Screen.Find("PIN Number") + 1, "1234");
            app.Tap("Button: ADD BUDDY CARD");
            Assert.Equal("BuddyCardPage", app.Page);
            Assert.Contains("6001 0000 0000 0001", app.Render());

            app.Screen.Back();
            PickupMenu(app);
            AddItem(app, "Pizza", "Cheese Pizza");
            app.Tap("Tap CardView");
            app.Tap("Toolbar: Deals");
            // The Buddy Card deal asks which card to use. Leaving that dialog without a choice
            // shows a message and applies nothing.
            app.Screen.Tap(app.Screen.Find("Buddy Card $3 off") + 2);
            Assert.Equal("SelectBuddyCardDialog", app.Page);
            app.Screen.Back();
            Assert.Contains("No Buddy Card was selected", app.Render());
            app.Tap("Button: Ok");

            app.Screen.Tap(app.Screen.Find("Buddy Card $3 off") + 2);
            // Picking the saved card applies the deal: $3.00 off, listed in the cart with a remove
            // control.
            app.Tap("Tap SwipeView: 10 | 6001 0000 0000 0001");
            Assert.Equal("OrderDetailPage", app.Page);
            Assert.Contains("You Saved:", app.Render());
            Assert.Contains("$3.00", app.Render());
            Assert.Contains("Remove | Buddy Card $3 off", app.Render());
        }

        [Fact]
        public void RewardsAreListedAndRedeemedInTheCartAndJoiningTheRewardProgramReachesTheDealsPage()
        {
            using var app = new AppSession();
            var demo = app.ServerState.UserByEmail("demo@example.com").Account;
            // The account's news flag is turned off on the server so that the join prompt appears;
            // joining must set it again, as the last assertion checks.
            demo.SendEmailNews = false;
            app.SignIn();
            app.Tap("Tap LargeActionButtonTemplate: Rewards");
            Assert.Equal("RewardsPage", app.Page);
            Assert.Contains("Free Soda", app.Render());
            Assert.Contains("Pizza & Soda $10", app.Render());

            app.Screen.Back();
            PickupMenu(app);
            AddItem(app, "Drinks", "Soda", "Tap Grid: Cola");
            app.Tap("Tap CardView");
            // The element just after a reward's name in the cart redeems it. Free Soda needs the
            // soda line added above.
            app.Screen.Tap(app.Screen.Find("Free Soda") + 1);
            Assert.Contains("The deal was applied successfully", app.Render());
            app.Tap("Button: Ok");
            Assert.Contains("You Saved:", app.Render());
            Assert.Contains("$1.99", app.Render());
            // The soda line drops to $0.00 and the saving equals its $1.99 price.
            Assert.Matches(@"1 items\s+\d+ Label: \$0\.00", app.Render());

            app.Tap("Toolbar: Deals");
            app.Tap("Click to Join");
            Assert.Contains("Join my LaRosas", app.Render());
            app.Tap("Button: JOIN");
            Assert.Equal("SignupRewardProgramPage", app.Page);
            // The phone number goes into the field that follows its label; joining then returns to
            // the deals page with the member message.
            app.Screen.Type(app.Screen.Find("Mobile Phone") + 1, "(555) 123-4567");
            app.Tap("Button: JOIN");

            Assert.Equal("DealsPage", app.Page);
            Assert.Contains("Thank you for being a MyZalveFen's Rewards Member!", app.Render());
            Assert.True(demo.SendEmailNews);
        }

        [Fact]
        public void TheLoyaltyPageOpensFromTheFlyoutAndShowsTheLoyaltyCode()
        {
            using var app = new AppSession();
            app.SignIn();
            PickupMenu(app);
            // The store menu's flyout holds the loyalty entry.
            app.Screen.Menu();
            app.Tap("Tap Grid: LOYALTY");
            Assert.Equal("LoyaltyPage", app.Page);

            app.Tap("Label: (icon)");
            Assert.Equal("LoyaltyCodeDialog", app.Page);
            app.Tap("Button: DONE");
            Assert.Equal("LoyaltyPage", app.Page);
        }

        // Welcome -> Delivery -> 123 Main St, a house -> Downtown Burbank -> now -> the menu.
        static void DeliveryMenu(AppSession app)
        {
            app.Tap("DELIVERY");
            // Optional handles both cases: the location prompt may or may not appear before the
            // address search.
            Optional(app, "TYPE ADDRESS");
            app.Screen.Type("Entry", "123 Main");
            // The address search runs only after a pause in typing, so the suggestion is waited
            // for before it is tapped.
            HeadlessPlatform.Wait(1);
            app.Tap("Item: 123 Main St");
            app.Tap("Button: CONFIRM");
            // The second CONFIRM is refused until an address type is chosen.
            app.Screen.Type("Picker", "House");
            app.Tap("Button: CONFIRM");
            app.Tap("Downtown Burbank |");
            OrderNow(app);
        }

        // Welcome (guest or signed in) -> Pickup -> Downtown Burbank on the map -> now -> the menu.
        static void PickupMenu(AppSession app)
        {
            // The pickup button is labelled differently on the signed-in welcome page and on the
            // guest welcome page.
            app.Tap(app.Page == "WelcomeLoggedPage" ? "Tap SmallActionButtonTemplate: Pickup" : "PICKUP");
            Optional(app, "SELECT STORE");
            app.Tap("Pin: Downtown Burbank");
            app.Tap("Downtown Burbank |");
            OrderNow(app);
        }

        static void OrderNow(AppSession app)
        {
            // Which order-time prompt appears depends on the order type, so both are optional.
            // Either way the route must end on the store menu.
            Optional(app, "FOR NOW");
            Optional(app, "IMMEDIATE ORDER");
            Assert.Equal("StoreMenuPage", app.Page);
        }

        static void Optional(AppSession app, string text)
        {
            // Find gives zero when the text is not on screen, so the tap happens only when the
            // prompt is actually shown.
            if (app.Screen.Find(text) > 0)
            {
                app.Tap(text);
            }
        }


        // From the menu: a category, one of its items, the options to tap, then Add to cart.
        static void AddItem(AppSession app, string category, string item, params string[] taps)
        {
            app.Tap("Tap CategoryTemplate: " + category);
            app.Tap("Tap DailySpecialTemplate: " + item);
            foreach (var tap in taps)
            {
                app.Tap(tap);
            }
            app.Tap("Add to cart");
        }

        static void SubmitCode(AppSession app, string code)
        {
            // The dialog is opened from the cart's offer-code field only if it is not already open
            // from an earlier error.
            if (app.Page != "PromoCodeDialog")
            {
                app.Screen.Tap(app.Screen.Find("Offer Code") + 1);
            }
            app.Screen.Type("Entry", code);
            app.Tap("SUBMIT");
        }

        // A pizza-and-soda wizard: a Cheese Pizza and a Cola through the customiser, then the deal.
        static void CompleteWizard(AppSession app)
        {
            Assert.Equal("DealWizardPage", app.Page);
            app.Tap("Tap DealCartItemTemplate: Cheese Pizza");
            app.Tap("Add to cart");
            app.Tap("Tap DealCartItemTemplate: Soda");
            app.Tap("Tap Grid: Cola");
            app.Tap("Add to cart");
            // The upper-case button confirms the whole deal; the lower-case Add to cart above only
            // confirms each item in its customiser.
            app.Tap("Button: ADD TO CART");
        }

        // The pages of the navigation stack shown, bottom first.
        static string Pages(AppSession app) => HeadlessPlatform.Invoke(() => string.Join(" ",
            HeadlessPlatform.PageChain().OfType<NavigationPage>().Last().Navigation.NavigationStack.Select(x => x.GetType().Name)));

    }
}
