extern alias srv;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Orders.Host;
using Orders.Services;
using Prism;
using Prism.Ioc;
using Shared;
using Xamarin.Forms;
using Xunit;
using Server = srv::Orders.Server;

namespace Orders.Tests
{
    /// <summary>
    /// The store, address, order type and order time jobs, from the welcome pages: the location
    /// prompt, the store map and favourites, the store search, the delivery address, changing the
    /// order type and choosing when the order is for.
    /// </summary>
    public class StoreTests
    {
        [Fact]
        public void EachOrderTypeOpensItsStoreOrAddressChoice()
        {
            using var app = new AppSession();

            Choose(app, "PICKUP", "SELECT STORE");
            var screen = app.Render();
            Assert.Equal("SelectStoreMapPage", app.Page);
            Assert.Contains("Pin: Downtown Burbank", screen);
            Assert.Contains("Pin: Uptown Burbank", screen);
            Assert.Contains("Pin: Lakeside Chicago", screen);

            // Uptown takes no dine-in orders online.
            app.Screen.Back();
            Choose(app, "DINE IN", "SELECT STORE");
            screen = app.Render();
            Assert.Contains("Pin: Lakeside Chicago", screen);
            Assert.DoesNotContain("Uptown", screen);

            // Delivery has no address yet, so the map opens the address search.
            app.Screen.Back();
            Choose(app, "DELIVERY", "TYPE ADDRESS");
            Assert.Equal("SearchAddressPage", app.Page);
        }

        [Fact]
        public void TheLocationPromptDecidesWhetherTheMapUsesTheUserLocation()
        {
            using var app = new AppSession();

            // Dismissed, the prompt leaves the welcome page as it was.
            app.Tap("PICKUP");
            Assert.Equal("RequestLocationDialog", app.Page);
            app.Screen.Back();
            Assert.Equal("WelcomePage", app.Page);

            // Shared, the location preselects the nearest store (the stand-in device has no fix,
            // so every store is as near and the first one is kept).
            Choose(app, "PICKUP", "ENABLE LOCATION");
            Assert.Contains("Tap Grid: 15-20 | min | Downtown Burbank", app.Render());

            // For delivery the map looks for the address at the location instead of asking.
            app.Screen.Back();
            Choose(app, "DELIVERY", "ENABLE LOCATION");
            Assert.Equal("SelectStoreMapPage", app.Page);

            // With a position, in Chicago, nothing is asked and the nearest store is preselected.
            app.Screen.Back();
            Environment.SetEnvironmentVariable("ORDERS_DEVICE_LOCATION", "41.8827,-87.6233");
            try
            {
                app.Tap("PICKUP");
                Assert.Matches(@"Tap Grid: .*\| Lakeside Chicago \|", app.Render());
            }
            finally
            {
                Environment.SetEnvironmentVariable("ORDERS_DEVICE_LOCATION", null);
            }
        }

        [Fact]
        public void AStoreIsPickedOnTheMapOrAmongFavouritesAndAFavouriteCanBeRemoved()
        {
            using var app = new AppSession();
            app.ServerState.Seed.Stores.First(x => x.DivisionName == "Lakeside Chicago").ShowingOffline = true;
            app.SignIn();

            // The demo user ordered at Downtown, so it is a favourite.
            app.Tap("SmallActionButtonTemplate: Pickup");
            app.Tap("SELECT STORE");
            app.Tap("TabItem: FAVORITES");
            Assert.Contains("Tap StoreTemplate: 15-20 | min | Downtown Burbank", app.Render());

            // A store closed for a reason says so and is not taken.
            app.Tap("TabItem: NEW");
            app.Tap("Pin: Lakeside");
            Assert.Contains("Lakeside Chicago | 200 State St, Chicago IL | Temporarily Closed", app.Render());
            app.Tap("Tap Grid: Closed | Lakeside Chicago");
            Assert.Contains("Lakeside Chicago is temporarily unable to receive online orders", Alert(app));
            Assert.Equal("SelectStoreMapPage", app.Page);

            app.Tap("TabItem: FAVORITES");
            app.Tap("Tap StoreTemplate: 15-20 | min | Downtown Burbank");
            app.Tap("FOR NOW");
            Assert.Equal("StoreMenuPage", app.Page);
            Assert.Contains("Tap StackLayout: Downtown Burbank", app.Render());
            Assert.Equal("Downtown Burbank", Storage().LatestStore.DivisionName);

            // The bar's store opens the map again on that store, and the store is taken without
            // asking for the order time again.
            app.Tap("Tap StackLayout: Downtown Burbank");
            app.Tap("Tap Grid: 15-20 | min | Downtown Burbank");
            Assert.Equal("StoreMenuPage", app.Page);

            // Removing the favourite takes it off the list.
            app.Tap("Tap StackLayout: Downtown Burbank");
            app.Tap("TabItem: FAVORITES");
            app.Tap("Tap Grid: (icon)");
            Assert.DoesNotContain("Downtown", app.Render());
        }

        [Fact]
        public void StoresAreSearchedByNameCityStateOrZip()
        {
            using var app = new AppSession();
            Choose(app, "PICKUP", "SELECT STORE");
            app.Tap("City, State or Zip code");

            app.Screen.Type("Entry", "IL");
            Assert.Equal(new[] { "Lakeside Chicago" }, Stores(app));

            app.Screen.Type("Entry", "burbank");
            Assert.Equal(new[] { "Downtown Burbank", "Uptown Burbank" }, Stores(app));

            // A zip code sorts every store by its distance.
            app.Screen.Type("Entry", "91505");
            HeadlessPlatform.Wait(0.5);
            Assert.Equal(new[] { "Uptown Burbank", "Downtown Burbank", "Lakeside Chicago" }, Stores(app));

            app.Screen.Type("Entry", "99999");
            HeadlessPlatform.Wait(0.5);
            Assert.Empty(Stores(app));

            app.Screen.Type("Entry", "Downtown");
            app.Tap("Tap StoreTemplate");
            app.Tap("FOR NOW");
            Assert.Equal("StoreMenuPage", app.Page);
            Assert.Equal("Downtown Burbank", Storage().LatestStore.DivisionName);
        }

        [Fact]
        public void ADeliveryAddressFindsItsStoreAndAnUnservedOneIsRefused()
        {
            using var app = new AppSession();
            Choose(app, "DELIVERY", "TYPE ADDRESS");

            // No store delivers to State St.
            Search(app, "100 State");
            app.Tap("Item: 100 State St");
            Assert.Contains("There are no locations available currently for Delivery", Alert(app));

            app.Tap("Button: Delivery Address");
            Search(app, "123 Main");
            app.Tap("Item: 123 Main St");
            Assert.Contains("30 - 45", app.Render());
            app.Tap("Button: CONFIRM");

            // The address type is required, and an apartment needs its unit.
            app.Tap("Button: CONFIRM");
            Assert.Contains("Complete the Address Type information", Alert(app));
            app.Screen.Type("Picker", "Apartment/Condo");
            app.Tap("Button: CONFIRM");
            Assert.Contains("Complete the Address Type information", Alert(app));
            app.Screen.Type("Entry", "4B");
            app.Tap("Button: CONFIRM");

            // Two stores deliver to Main St.
            Assert.Equal("StoreSelectionDialog", app.Page);
            Assert.Contains("Uptown Burbank", app.Render());
            app.Tap("Downtown Burbank");
            app.Tap("IMMEDIATE ORDER");

            Assert.Equal("StoreMenuPage", app.Page);
            Assert.Contains("Tap StackLayout: 123 Main St | Burbank", app.Render());
            var storage = Storage();
            Assert.Equal("Downtown Burbank", storage.LatestStore.DivisionName);
            Assert.Equal(Shared.OrderType.Delivery, storage.OrderType);
            Assert.Equal("4B", storage.DeliveryAddress.Unit);
            Assert.Equal(Shared.AddressType.ApartmentOrCondo, storage.DeliveryAddress.AddressType);
            Assert.Equal(100, storage.DeliveryAddress.StreetBlockId);
            Assert.NotEmpty(storage.DeliveryAddress.Taxes);
        }

        [Fact]
        public void ASavedAddressIsChosenOrRemoved()
        {
            using var app = new AppSession();
            app.SignIn();
            app.Tap("SmallActionButtonTemplate: Delivery");
            app.Tap("TYPE ADDRESS");

            // The demo user's saved address shows once for each store delivering to it.
            app.Tap("Tap DeliveryAddressTemplate: 30-45 | min | 123 Main St | Burbank | Open | Serviced By: Downtown");
            app.Tap("Downtown Burbank");
            app.Tap("IMMEDIATE ORDER");
            Assert.Contains("Tap StackLayout: 123 Main St | Burbank", app.Render());

            // The bar's address opens the search again; the removed address leaves the lists.
            app.Tap("Tap StackLayout: 123 Main St");
            app.Tap("Tap Grid: (icon)");
            Assert.DoesNotContain("Serviced By: Downtown", app.Render());
            app.Screen.Back();
            Assert.Equal("SelectStoreMapPage", app.Page);
            Assert.DoesNotContain("TabItem: FAVORITES", app.Render());
        }

        [Fact]
        public void ANewAddressIsSavedFromTheFlyoutAndShowsAmongTheFavourites()
        {
            using var app = new AppSession();
            app.SignIn();
            app.Tap("SmallActionButtonTemplate: Pickup");
            Choose(app, "SELECT STORE", "Pin: Downtown Burbank");
            Choose(app, "Downtown Burbank |", "FOR NOW");
            app.Screen.Menu();
            app.Tap("Tap Grid: NEW ADDRESS");

            // The server refuses an address it already holds and one that no store serves.
            SaveAddress(app, "123 Main", "Item: 123 Main St");
            Assert.Equal("This address is already saved", Alert(app));
            SaveAddress(app, "100 State", "Item: 100 State St");
            Assert.Equal("Address not found or not serviced", Alert(app));
            SaveAddress(app, "500 Olive", "Item: 500 Olive Ave");
            Assert.Equal("MainMenuPage", app.Page);

            app.Tap("Tap Grid: HOME");
            app.Tap("SmallActionButtonTemplate: Delivery");
            app.Tap("TYPE ADDRESS");
            Assert.Contains("Tap DeliveryAddressTemplate: 30-45 | min | 500 Olive Ave | Burbank", app.Render());
        }

        [Fact]
        public void OnATabletTheAccountPageSavesATypedAddress()
        {
            HeadlessPlatform.Init();
            Device.SetIdiom(TargetIdiom.Tablet);
            try
            {
                using var app = new AppSession();
                app.Tap("Login");
                app.LogIn();
                app.Tap("Tap Grid: demo@example.com");
                app.Tap("Addresses");

                app.Tap("SAVE CHANGES");
                Assert.Equal("Complete required fields", Alert(app));
                app.Screen.Type(app.Screen.Find("Label: Suite") - 1, "700 Magnolia");
                foreach (var (label, text) in new[] { ("City", "Burbank"), ("State", "CA"), ("Zipcode", "915") })
                {
                    app.Screen.Type(app.Screen.Find("Label: " + label) + 1, text);
                }
                app.Tap("SAVE CHANGES");
                Assert.Equal("Please enter a valid zip code", Alert(app));
                app.Screen.Type(app.Screen.Find("Label: Zipcode") + 1, "91505");
                app.Tap("SAVE CHANGES");

                Assert.Equal("AccountPageTablet", app.Page);
                var saved = app.ServerState.UserByEmail("demo@example.com").Addresses.Last();
                Assert.Equal(("700 Magnolia Blvd", 300), (saved.StreetAddress, saved.StreetBlockId));
            }
            finally
            {
                Device.SetIdiom(TargetIdiom.Phone);
            }
        }

        [Fact]
        public void TheOrderTypeChangesFromTheMapAndFromTheBar()
        {
            using var app = new AppSession();
            Choose(app, "DINE IN", "SELECT STORE");
            Assert.DoesNotContain("Uptown", app.Render());

            // The map's own control replaces it with the map of the new type.
            app.Tap("Toolbar:");
            app.Tap("PICKUP");
            app.Tap("SELECT STORE");
            Assert.Contains("Pin: Uptown Burbank", app.Render());
            app.Tap("Pin: Downtown");
            app.Tap("Tap Grid: 15-20 | min | Downtown Burbank");
            app.Tap("FOR NOW");
            Assert.Contains("Tap Grid: Pickup", app.Render());

            // The same type again changes nothing.
            app.Tap("Tap Grid: Pickup");
            app.Tap("PICKUP");
            Assert.Equal("StoreMenuPage", app.Page);

            app.Tap("Tap Grid: Pickup");
            app.Tap("DELIVERY");
            app.Tap("TYPE ADDRESS");
            Assert.Equal("SearchAddressPage", app.Page);
        }

        [Fact]
        public void AnOpenStoreOffersNowOrLaterAndAClosedOneItsNextSlots()
        {
            using var app = new AppSession();
            // 3 AM at Lakeside, which opens at 6, and at Uptown, which takes no later orders.
            var stores = app.ServerState.Seed.Stores;
            foreach (var store in stores.Where(x => x.DivisionName != "Downtown Burbank"))
            {
                store.GmtOffset = 3 - DateTime.UtcNow.TimeOfDay.TotalHours;
            }
            var uptown = stores.First(x => x.DivisionName == "Uptown Burbank");
            uptown.AllowTimedPickup = uptown.AllowPredatePickup = false;
            Choose(app, "PICKUP", "SELECT STORE");

            app.Tap("Pin: Lakeside");
            app.Tap("Tap Grid: Closed | Lakeside Chicago");
            Assert.Equal("TimedOrderDialog", app.Page);
            app.Screen.Tap(app.Screen.Find("Select Time") + 1);
            Assert.Contains("Button: 6:00 AM - 6:15 AM", app.Render());
            app.Tap("Cancel");
            app.Tap("Label: (icon)");
            Assert.Equal("SelectStoreMapPage", app.Page);

            app.Tap("Pin: Uptown");
            app.Tap("Tap Grid: Closed | Uptown Burbank");
            Assert.Contains("Uptown Burbank is closed and is not accepting timed or predate orders", Alert(app));

            // Downtown is open: dismissing the choice keeps the map; later asks for a day and a
            // time, which the cart shows.
            app.Tap("Pin: Downtown");
            app.Tap("Tap Grid: 15-20 | min | Downtown Burbank");
            Assert.Equal("OrderNowOrLaterDialog", app.Page);
            app.Screen.Back();
            Assert.Equal("SelectStoreMapPage", app.Page);

            app.Tap("Tap Grid: 15-20 | min | Downtown Burbank");
            app.Tap("TIMED OR PREDATE ORDER");
            app.Tap("Tap BoxView");
            var tomorrow = DateTime.UtcNow.AddHours(-7).Date.AddDays(1);
            app.Tap(tomorrow.ToString("ddd, MMM d"));
            app.Screen.Tap(app.Screen.Find("Select Time") + 1);
            app.Tap("7:00 AM - 7:15 AM");
            app.Tap("Button: CONTINUE");
            Assert.Equal(tomorrow.AddHours(7), Storage().OrderScheduleTime);

            app.Tap("Tap DailySpecialTemplate: Cheese Pizza");
            app.Tap("Add to cart");
            app.Tap("Tap CardView: 1");
            Assert.Contains("7:00 AM - 7:15 AM", app.Render());
        }

        [Fact]
        public void WithoutTimedOrdersAStoreClosedTomorrowOffersTheHoursPastMidnight()
        {
            var store = PickupStore(0, new PeriodData { OpensAt = TimeSpan.FromHours(18), ClosesAt = TimeSpan.FromHours(2), CloseNextDay = true });
            typeof(WeekHoursData).GetProperty(store.StoreTime.AddDays(1).DayOfWeek.ToString()).SetValue(store.PickupSchedule.Hours, null);
            store.AllowTimedPickup = false;

            var dialog = TimedOrder(store);
            Assert.Equal(store.StoreTime.Date.AddDays(1), dialog.Date);
            Assert.Equal("12:00 AM - 12:15 AM", dialog.Times[0]);
        }

        [Fact]
        public void LateInTheEveningTheQuoteTimeLeavesNoSlotToday()
        {
            // 11:50 PM at the store, with a 30 minute quote.
            var store = PickupStore(23 + 50 / 60.0 - DateTime.UtcNow.TimeOfDay.TotalHours, new PeriodData { OpensAt = TimeSpan.FromHours(11), ClosesAt = new TimeSpan(23, 59, 0) });
            store.PickupQuoteTime = 30;

            Assert.Equal(store.StoreTime.Date.AddDays(1), TimedOrder(store).Date);
        }

        static StoreItemData PickupStore(double gmtOffset, PeriodData period)
        {
            var hours = new List<PeriodData> { period };
            var week = new WeekHoursData { Sunday = hours, Monday = hours, Tuesday = hours, Wednesday = hours, Thursday = hours, Friday = hours, Saturday = hours };
            return new StoreItemData { Pickup = true, AllowTimedPickup = true, AllowPredatePickup = true, AllowedDaysForPredates = 3, TimedOrderInterval = 15, GmtOffset = gmtOffset, HolidaySchedulesData = new(), PickupSchedule = new StoreScheduleData { Hours = week } };
        }

        /// <summary>The timed order dialog's view model, for the store's hours as the app works them out.</summary>
        static ViewModels.TimedOrderViewModel TimedOrder(StoreItemData store)
        {
            store.UpdateStoreSchedule(OrderType.Pickup);
            return new ViewModels.TimedOrderViewModel(new TaskCompletionSource<ViewModels.TimedOrder>(), store, OrderType.Pickup);
        }

        static void Choose(AppSession app, string orderType, string locationAnswer)
        {
            app.Tap(orderType);
            app.Tap(locationAnswer);
        }


        /// <summary>From the new address page: the street searched, the found one chosen and confirmed.</summary>
        static void SaveAddress(AppSession app, string street, string found)
        {
            app.Tap("Button: Search");
            Search(app, street);
            Choose(app, found, "CONFIRM ADDRESS");
        }

        /// <summary>Types a street; the search runs after a short pause in typing.</summary>
        static void Search(AppSession app, string street)
        {
            app.Screen.Type("Entry", street);
            HeadlessPlatform.Wait(0.5);
        }

        // A store's name stands before its address; a closed store shows "Closed" for its quote.
        static string[] Stores(AppSession app) =>
            app.Render().Split('\n').Where(x => x.Contains("Tap StoreTemplate"))
                .Select(x => x.Split(" | ")).Select(x => x[Array.FindIndex(x, p => p.Contains(", ")) - 1]).ToArray();

        /// <summary>The alert shown, answered with its first button.</summary>
        static string Alert(AppSession app)
        {
            var dialog = HeadlessPlatform.Invoke(() => HeadlessPlatform.Dialogs.Last());
            app.Tap("Button: " + dialog.Buttons[0]);
            return dialog.Message;
        }

        static IStorageServices Storage() =>
            HeadlessPlatform.Invoke(() => ((PrismApplicationBase)Application.Current).Container.Resolve<IStorageServices>());

    }
}
