extern alias srv;
using System.Linq;
using Orders.Host;
using Shared;
using Xunit;
using Server = srv::Orders.Server;

namespace Orders.Tests
{
    /// <summary>
    /// The menu and customiser jobs, from the guest welcome page: Pickup, the Downtown store on
    /// the map, then the store's menu.
    /// </summary>
    public class MenuTests
    {
        const string Downtown = "11111111-1111-1111-1111-111111111111";

        [Fact]
        public void TheMenuShowsTheStoreItemsFiltersOpensBannersAndRevalidatesTheCart()
        {
            using var app = new AppSession();
            app.OpenMenu();
            app.Tap("Tap CategoryTemplate: Pizza");
            Assert.Contains("Cheese Pizza | $12.99", app.Render());

            // A category's sub-category opens its items, an out-of-stock item is marked and
            // refused, and the breadcrumb returns.
            app.Tap("Tap CategoryTemplate: Sides");
            app.Tap("Tap TemplateItemTemplate: Wings & More");
            Assert.Contains("Unavailable | Wings | $6.99", app.Render());
            app.Tap("Tap DailySpecialTemplate: Unavailable | Wings");
            Assert.Equal("Item out of stock", Alert(app));
            app.Tap("Label: Sides >");
            Assert.Contains("Tap DailySpecialTemplate: Garlic Knots", app.Render());
            Assert.DoesNotContain("Sides >", app.Render());

            app.Tap("Tap BoxView: (searchGesture)");
            app.Screen.Type("Entry: (Search)", "garlic");
            var found = app.Render();
            Assert.Contains("Item: Garlic Knots | $4.99", found);
            Assert.DoesNotContain("Soda", found);
            app.Tap("Button: Clear");

            // The banners open a category, an item and a deal.
            app.Tap("Tap Image: File: banner_pizza.png");
            Assert.Contains("Build Your Own | $10.99", app.Render());
            app.Tap("Tap Image: File: banner_build_your_own.png");
            Assert.Equal("CustomizerPage", app.Page);
            Assert.Contains("Label: Build Your Own", app.Render());
            app.Screen.Back();
            app.Tap("Tap Image: File: banner_pizza_soda_deal.png");
            Assert.Equal("DealWizardPage", app.Page);
            app.Screen.Back();

            // Two lines in the cart; one goes out of stock, and the menu, loaded again, drops it.
            app.Tap("Tap CategoryTemplate: Sides");
            app.Tap("Tap DailySpecialTemplate: Garlic Knots");
            app.Tap("Add to cart");
            app.Tap("Tap CategoryTemplate: Drinks");
            app.Tap("Tap DailySpecialTemplate: Soda");
            app.Tap("Tap Grid: Cola");
            app.Tap("Add to cart");
            Assert.Contains("Tap CardView: 2", app.Render());
            app.ServerState.OutOfStock(Downtown).Add(new OutOfStockItemData { Id = 2001, UnitId = 21 });
            app.Tap("Tap StackLayout: Downtown Burbank");
            PickDowntown(app);
            Assert.Equal("Please review your cart as some of the items might have been changed", Alert(app));
            app.Tap("Tap CardView: 1");
            Assert.Equal("OrderDetailPage", app.Page);
            var cart = app.Render();
            Assert.Contains("OrderDetailItemTemplate: 1 | Soda", cart);
            Assert.DoesNotContain("OrderDetailItemTemplate: 1 | Garlic Knots", cart);

            // Signed in from the flyout, the user's favourite items come back in their category
            // and open as they were ordered.
            app.Screen.Back();
            app.Screen.Menu();
            app.Tap("Tap Grid: LOGIN");
            app.Screen.Type(app.Screen.Find("Email") + 1, "demo@example.com");
            app.Screen.Type(app.Screen.Find("Password") + 1, "Passw0rd1");
            app.Tap("Button: LOGIN");
            app.Screen.Back();
            app.Tap("Tap CategoryTemplate: Favorite Items");
            app.Tap("Tap DailySpecialTemplate: YOUR WAY | Cheese Pizza");
            var favorite = app.Render();
            Assert.Contains("Medium - $12.99 (selected)", favorite);
            Assert.Contains("Tap Grid: Mushrooms | 1", favorite);
            Assert.Contains("Add to cart $14.49", favorite);

            // Every size of Cheese Pizza runs out: its favourite is shown unavailable as well.
            app.Screen.Back();
            app.ServerState.OutOfStock(Downtown).AddRange(new[] { 11, 12, 13 }.Select(size => new OutOfStockItemData { Id = 1001, UnitId = size }));
            app.Tap("Tap StackLayout: Downtown Burbank");
            PickDowntown(app);
            app.Tap("Tap CategoryTemplate: Favorite Items");
            Assert.True(app.Screen.Find("Unavailable | Cheese Pizza") > 0, app.Render());

            // With the server out of reach, the menu loaded again keeps the cart's line.
            app.Tap("Tap StackLayout: Downtown Burbank");
            app.Tap("Pin: Downtown Burbank");
            app.StopServer();
            app.Tap("Tap Grid: 15-20 | min | Downtown Burbank");
            Assert.Equal("There was an error getting your data, please try again.", Alert(app));
            Assert.Contains("Tap CardView: 1", app.Render());
        }

        [Fact]
        public void TheCustomiserPricesSizesOptionsAndHalvesRefusesInvalidGroupsAndEditsTheCartLine()
        {
            using var app = new AppSession();
            app.OpenMenu();
            app.Tap("Tap CategoryTemplate: Pizza");
            app.Tap("Tap DailySpecialTemplate: Build Your Own");
            Assert.Contains("Add to cart $10.99", app.Render());
            app.Tap("Item: Large");
            Assert.Contains("Add to cart $13.99", app.Render());

            // "Your Toppings" needs at least one: refused and named.
            app.Tap("Add to cart");
            Assert.Equal("Your Toppings", Alert(app));

            // The first topping is free, a second costs its large price, on one half half of it.
            app.Tap("Tap Grid: Sausage");
            Assert.Contains("Add to cart $13.99", app.Render());
            app.Tap("Tap Grid: Peppers");
            Assert.Contains("Add to cart $14.99", app.Render());
            app.Screen.Tap(app.Screen.Find("Tap Grid: Peppers") + 3);
            Assert.Contains("Add to cart $14.49", app.Render());

            // Three extras where two are allowed: refused until one goes.
            app.Tap("Tap Grid: Garlic Crust");
            app.Tap("Tap Grid: Extra Cheese");
            app.Tap("Tap Grid: Oregano");
            Assert.Contains("Extras | Reduce total quantity to 2 or less", app.Render());
            app.Tap("Add to cart");
            Assert.Equal("Extras", Alert(app));
            app.Tap("Tap Grid: Extra Cheese");
            app.Tap("Tap Grid: Oregano");
            Assert.Contains("Add to cart $15.49", app.Render());

            // Onions' attributes: a cut and separate halves.
            app.Tap("Tap Grid: Onions");
            app.Tap("Tap BoxView: (icon)");
            app.Screen.Type(app.Screen.Find("Label: Cut") + 1, "Sliced");
            app.Tap("Switch: off");
            app.Tap("SAVE");
            Assert.Contains("Tap Grid: Onions | Left | 1 | Right | 1", app.Render());
            app.Tap("Tap BoxView: (icon)");
            Assert.Contains("Picker: Select: Sliced", app.Render());
            app.Screen.Back();

            // Sausage is chosen and Extra Cheese is not: the upsell offers it.
            app.Tap("Add to cart");
            Assert.Contains("Would you like to add Extra Cheese to your Build Your Own for $1.75?", app.Render());
            app.Tap("YES, ADD IT");
            Assert.Equal("StoreMenuPage", app.Page);

            // The cart line opens configured; the change is saved on the same line.
            app.Tap("Tap CardView: 1");
            var line = app.Render();
            Assert.Contains("1 | Build Your Own | Large, Sausage, Garlic Crust $1.00, Extra Cheese $1.75", line);
            Assert.Contains("Label: $19.97", line);
            app.Tap("Tap OrderDetailItemTemplate: 1 | Build Your Own");
            var editing = app.Render();
            Assert.Contains("Large - $13.99 (selected)", editing);
            Assert.Contains("Tap Grid: Onions | Left | 1 | Right | 1", editing);
            Assert.Contains("Extras | Extra Cheese, Garlic Crust", editing);
            app.Tap("Item: Medium");
            app.Tap("Add to cart");
            Assert.Equal("OrderDetailPage", app.Page);
            Assert.Contains("1 | Build Your Own | Medium, Sausage, Garlic Crust $0.75, Extra Cheese $1.50", app.Render());

            // The combo's soda opens its own customiser, under the combo's name.
            app.Screen.Back();
            app.Tap("Tap CategoryTemplate: Pizza");
            app.Tap("Tap DailySpecialTemplate: Pizza Combo");
            app.Tap("Add to cart");
            Assert.Contains("Page CustomizerPage: Pizza Combo", app.Render());
            app.Tap("Add to cart");
            Assert.Equal("Flavor", Alert(app));
            app.Tap("Tap Grid: Lemon-Lime");
            app.Tap("Add to cart");
            app.Tap("Tap CardView: 2");
            Assert.Contains("1 | Pizza Combo | Combo | $16.99 | Remove | Soda | Lemon-Lime", app.Render());
        }

        /// <summary>The Downtown store's card on the map (its pin first, unless it is shown).</summary>
        static void PickDowntown(AppSession app)
        {
            const string card = "Tap Grid: 15-20 | min | Downtown Burbank";
            if (app.Screen.Find(card) == 0)
            {
                app.Tap("Pin: Downtown Burbank");
            }
            app.Tap(card);
            if (app.Screen.Find("FOR NOW") > 0)
            {
                app.Tap("FOR NOW");
            }
        }

        /// <summary>The alert's message, then closed with its button.</summary>
        static string Alert(AppSession app)
        {
            var dialog = HeadlessPlatform.Invoke(() => HeadlessPlatform.Dialogs.LastOrDefault());
            Assert.NotNull(dialog);
            app.Tap("Button: " + dialog.Buttons[0]);
            return dialog.Message;
        }

    }
}
