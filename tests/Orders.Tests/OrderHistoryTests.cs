/*
 * Tests the order history screens against orders inserted straight into the server's state, either
 * before or after sign-in. Place clones the demo user's latest stored order and sets its type, its
 * contactless flag and, for delivery, its address. It then prices and keeps the copy at a time
 * moved into the past, so each test controls how old its order is. Several tests edit the kept
 * StoredOrder between taps to change what the server reports to the app. Pins and Maps search the
 * current page's logical tree for map pins, and Answer closes the newest dialog by the text of its
 * button.
 */
extern alias srv;
using System;
using System.Linq;
using Orders.Host;
using Shared;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xunit;
using Server = srv::Orders.Server;

namespace Orders.Tests
{
    /// <summary>
    /// Order history, rating, reorder, the pending order's status and tracking, and the pending
    /// count badges, for the demo user (one completed pickup order in the seed). Pending orders are
    /// placed in the server stand-in's state.
    /// </summary>
    public class OrderHistoryTests
    {
        /// <summary>
        /// This store id keys the seed's out-of-stock list and is used to look the store up for its
        /// coordinates.
        /// </summary>
        const string Downtown = "11111111-1111-1111-1111-111111111111";


        /// <summary>A copy of the demo user's seeded order, placed hoursAgo at Downtown Burbank.</summary>
        static Server.StoredOrder Place(AppSession app, OrderType type, double hoursAgo = 0, bool contactless = false)
        {
            var s = app.ServerState;
            // Single fails the test unless exactly one user has the demo email.
            var user = s.Users.Values.Single(u => u.Account.Email == "demo@example.com");
            // Cloning leaves the stored order untouched while the copy's type and details are
            // changed.
            var order = Server.ServerState.Clone(s.OrdersOf(user).Last().Data);
            order.OrderType = (int)type;
            order.OrderDetails.Contactless = contactless;
            if (type == OrderType.Delivery)
            {
                // The history row and the reorder test look for this street, city and zip.
                order.OrderDetails.Address = new OrderAddressData { StreetAddress = "120 Main St", City = "Burbank", StateName = "CA", PostalZip = "91502", StreetBlockId = 100 };
            }
            // hoursAgo moves the placement time back; for example, 24 * 8 puts it 192 hours (eight
            // days) earlier. The same time is used for both pricing and keeping the order.
            var placed = DateTime.UtcNow.AddHours(-hoursAgo);
            var priced = s.Price(order, user, placed, false);
            // If pricing fails, the test stops here and shows the server's message as the reason.
            Assert.True(priced.Success, priced.Message);
            return s.Keep(order, priced, user, placed);
        }


        /// <summary>
        /// The map is read inside Invoke. Single requires exactly one map on the page, and ToArray
        /// copies its pins before Invoke returns.
        /// </summary>
        static Pin[] Pins(AppSession app) => HeadlessPlatform.Invoke(() => Maps(app.Screen.CurrentPage).Single().Pins.ToArray());

        /// <summary>
        /// The search is depth-first over LogicalChildren. A Map is returned without looking inside
        /// it, and any other element yields the maps of its children.
        /// </summary>
        static System.Collections.Generic.IEnumerable<Map> Maps(Element element) =>
            element is Map map ? new[] { map } : element.LogicalChildren.SelectMany(Maps);

        static void Answer(string title, string button)
        {
            // Takes the newest dialog, checks its title and answers with the index of the named
            // button. The dialog is removed from the list first, so a later Dialogs.Last does not
            // return it again.
            var dialog = HeadlessPlatform.Dialogs.Last();
            Assert.Equal(title, dialog.Title);
            HeadlessPlatform.Invoke(() =>
            {
                HeadlessPlatform.Dialogs.Remove(dialog);
                dialog.Answer(dialog.Buttons.IndexOf(button));
            });
            HeadlessPlatform.Settle();
        }

        [Fact]
        public void HistoryListsCompletedAndPendingOrdersAndRefreshReloadsThem()
        {
            using var app = new AppSession();
            app.SignIn();
            app.Tap("Order History");

            Assert.Equal("OrderHistoryPage", app.Page);
            Assert.Contains("Pickup | Downtown Burbank | 1x Cheese Pizza, 1x Soda", app.Render());
            app.Tap("PENDING");
            Assert.DoesNotContain("CHECK STATUS", app.Render());

            // The order is added after the history page has loaded, so it appears only once
            // Refresh reloads the list. The PENDING tab then shows a count of 1.
            Place(app, OrderType.Delivery);
            app.Tap("Refresh");
            var screen = app.Render();
            Assert.Contains("PENDING | 1", screen);
            Assert.Contains("Delivery | 120 Main St | 1x Cheese Pizza, 1x Soda | CHECK STATUS", screen);
        }

        [Fact]
        public void RatingACompletedOrderSavesItAndTakesTheOfferAway()
        {
            using var app = new AppSession();
            // Rating is open for 7 days (the seed's SatisfactionRatingMode): this one is too old.
            Place(app, OrderType.DineIn, hoursAgo: 24 * 8);
            // The test expects the single HOW WAS IT? offer to belong to Orders.First(). The guid
            // on the saved rating must match that order.
            var order = app.ServerState.Orders.First();
            app.SignIn();
            app.Tap("Order History");
            var screen = app.Render();
            // Only one row may carry the offer, so the eight-day-old dine-in order must be listed
            // without one.
            Assert.Single(screen.Split('\n'), l => l.Contains("HOW WAS IT?"));
            Assert.Contains("Dine In", screen);

            app.Tap("HOW WAS IT?");
            Assert.Equal("RateFoodDialog", app.Page);
            // The element four past the heading is expected to give a rating of 4. The comment is
            // typed into the element just after its placeholder.
            app.Screen.Tap(app.Screen.Find("How was your order?") + 4);
            app.Screen.Type(app.Screen.Find("Leave us a comment") + 1, "Great crust");

            // Rated meanwhile elsewhere: the server's message shows and the dialog stays.
            order.Rated = true;
            app.Tap("SUBMIT");
            // Because the stored order's Rated flag was set directly, the server refuses the
            // submit and its message is shown in the dialog that Answer checks.
            Assert.Equal("This order was already rated", HeadlessPlatform.Dialogs.Last().Message);
            Answer("Something is not right", "Ok");
            Assert.Equal("RateFoodDialog", app.Page);

            // Clearing the flag lets the same dialog submit again. Success returns to the history
            // page and sets Rated on the stored order.
            order.Rated = false;
            app.Tap("SUBMIT");
            Assert.Equal("OrderHistoryPage", app.Page);
            Assert.True(order.Rated);
            var rating = app.ServerState.Ratings.Single();
            // Comparing tuples checks the score, the comment and the order guid in one assertion.
            Assert.Equal((4, "Great crust", order.Data.OrderGuid), (rating.Rating, rating.Message, rating.OrderGuid));
            Assert.DoesNotContain("HOW WAS IT?", app.Render());
        }

        [Fact]
        public void ReorderRecallsTheOrderIntoTheCartAndLeavesOutItemsOffTheMenu()
        {
            using var app = new AppSession();
            // A delivery order placed two hours ago. The out-of-stock entry is added for Downtown
            // before sign-in.
            var order = Place(app, OrderType.Delivery, hoursAgo: 2);
            app.ServerState.Seed.OutOfStock[Downtown].Add(new OutOfStockItemData { Id = 3001, UnitId = 31 });
            app.SignIn();
            app.Tap("Order History");

            // The address must still match a street of the same zip code.
            order.Data.OrderDetails.Address.PostalZip = "91505";
            // The zip on the kept order is changed after the history has loaded. REORDER is then
            // refused with the address message.
            app.Tap("REORDER");
            Assert.Equal("Selected delivery address not found", HeadlessPlatform.Dialogs.Last().Message);
            Answer("", "Ok");

            // With the original zip restored, the recall goes through but names the item it could
            // not add.
            order.Data.OrderDetails.Address.PostalZip = "91502";
            app.Tap("REORDER");
            Assert.Contains("were not able to be recalled automatically: Soda", HeadlessPlatform.Dialogs.Last().Message);
            Answer("Partial order recall", "Ok");
            // The cart gets the delivery type, the address and only the pizza line, so the item
            // count is 1.
            Assert.Equal("OrderDetailPage", app.Page);
            var cart = app.Render();
            Assert.Contains("Label: Delivery", cart);
            Assert.Contains("Label: 120 Main St", cart);
            Assert.Contains("| Cheese Pizza | Medium, Hand Tossed, Mushrooms", cart);
            Assert.DoesNotContain("| Soda |", cart);
            Assert.Contains("1 items", cart);
        }

        [Fact]
        public void PendingOrderStatusFollowsTheServerAndIAmHereOpensTheContactlessPage()
        {
            using var app = new AppSession();
            // A contactless pickup placed just now starts at the first status, Order placed.
            var order = Place(app, OrderType.Pickup, contactless: true);
            app.SignIn();
            app.Tap("Order History");
            app.Tap("PENDING");
            app.Tap("Pickup | Downtown Burbank");

            Assert.Equal("OrderPendingPage", app.Page);
            var screen = app.Render();
            Assert.Contains("● Order placed", screen);
            Assert.Contains("Downtown Burbank | 100 Main St Burbank, CA 91502", screen);
            Assert.Contains("Pin: 100 Main St", screen);

            // The page asks the server again every 15 seconds.
            order.PlacedUtc = DateTime.UtcNow.AddMinutes(-5);
            // After PlacedUtc is moved five minutes back, the next poll within the 15-second wait
            // is expected to mark Preparing.
            HeadlessPlatform.Wait(15);
            Assert.Contains("● Preparing", app.Render());

            app.Tap("I AM HERE");
            Assert.Equal("WebViewPage", app.Page);
            screen = app.Render();
            Assert.Contains("I Am Here", screen);
            // The contactless page's address carries the order's guid.
            Assert.Contains($"/order/contactless/{order.Data.OrderGuid}", screen);
        }

        [Fact]
        public void TrackOrderOpensFromTheStatusOfAnOrderOnItsWay()
        {
            using var app = new AppSession();
            // An order placed 0.6 hours (36 minutes) ago must show the On the way status.
            var order = Place(app, OrderType.Delivery, hoursAgo: 0.6);
            app.SignIn();
            app.Tap("Order History");
            app.Tap("PENDING");
            app.Tap("Delivery | 120 Main St");
            Assert.Contains("● On the way", app.Render());
            // The single pin on the pending page is kept so it can be compared with the tracking
            // page's User pin.
            var destination = Pins(app).Single().Position;

            app.Tap("CardView: 120 Main St");
            Assert.Equal("TrackOrderPage", app.Page);
            var screen = app.Render();
            Assert.Contains("Track Order", screen);
            Assert.Contains("Your food is on the way", screen);
            // The arrival time shown is the server's quote for this order, formatted with h:mm tt.
            Assert.Contains("Label: " + Server.ServerState.QuoteDate(order).ToString("h:mm tt"), screen);
            var store = app.ServerState.FindStore(Downtown);
            // The tracking map must hold pins labelled Store and User. ToDictionary throws if two
            // pins share a label.
            var pins = Pins(app).ToDictionary(p => p.Label, p => p.Position);
            Assert.Equal(new Position(store.Latitude, store.Longitude), pins["Store"]);
            Assert.Equal(destination, pins["User"]);
        }

        [Fact]
        public void ThePendingCountReachesTheHomeAndMenuBadges()
        {
            using var app = new AppSession();
            // Because the order is placed before sign-in, the home's Order History row shows 1
            // straight away.
            Place(app, OrderType.Pickup);
            app.SignIn();
            Assert.Contains("Order History | View, rate and repeat past orders | 1", app.Render());

            // The recalled order opens the store menu, whose flyout carries the badge.
            app.Tap("Order History");
            app.Tap("REORDER");
            app.Screen.Menu();
            Assert.Contains("ORDER HISTORY | Recall a prior order | 1", app.Render());

            // A second pending order is added while the store menu is open. Reopening the history
            // picks it up, and after returning through the toolbar the flyout badge shows 2.
            Place(app, OrderType.Pickup);
            app.Tap("Grid: ORDER HISTORY");
            Assert.Contains("PENDING | 2", app.Render());
            app.Tap("Toolbar");
            app.Screen.Menu();
            Assert.Contains("ORDER HISTORY | Recall a prior order | 2", app.Render());
        }
    }
}
