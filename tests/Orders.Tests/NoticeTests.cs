/*
 * Drives the app through an AppSession by signing in and tapping on-screen text, then checks both
 * the page shown and what reached the server's state. Each test builds its own session in a using
 * block, so no state carries over from one test to the next. Dialogs are read from
 * HeadlessPlatform.Dialogs and closed by tapping their button. OpenStoreMenu is the shared route
 * from the signed-in home to the store menu, and tests then open its flyout with Screen.Menu.
 */
extern alias srv;
using System.Linq;
using Orders.Host;
using Xunit;
using Server = srv::Orders.Server;

namespace Orders.Tests
{
    /// <summary>
    /// Contact us, rating the order, the notifications inbox, and page notices and banners, each
    /// driven from the start as a signed-in user would.
    /// </summary>
    public class NoticeTests
    {
        [Fact]
        public void ContactUsFromTheFlyoutSendsTheMessageAndRefusesAnEmptyOne()
        {
            using var app = new AppSession();
            app.SignIn();
            OpenStoreMenu(app);
            app.Screen.Menu();
            app.Tap("Tap Grid: CONTACT US");
            Assert.Equal("ContactPage", app.Page);

            // Sending with the editor still empty must show a prompt and leave the server's
            // message list empty. Single also fails unless exactly one dialog is open.
            app.Tap("SEND MESSAGE");
            Assert.Equal("Please type your message", HeadlessPlatform.Dialogs.Single().Message);
            app.Tap("Ok");
            Assert.Empty(app.ServerState.Messages);

            // Find gives a position on the rendered screen, and Type and Tap accept that position,
            // or one offset from it.
            app.Screen.Type(app.Screen.Find("Editor"), "The crust was great");
            app.Tap("SEND MESSAGE");

            var sent = Assert.Single(app.ServerState.Messages);
            Assert.Equal("The crust was great", sent.Message);
            // No email is typed on this page, so the address stored with the message can only be
            // the signed-in demo user's.
            Assert.Equal("demo@example.com", sent.Email);
            Assert.Equal("Thank you, your message has been sent.", HeadlessPlatform.Dialogs.Single().Message);
            app.Tap("Ok");
            // Once the thank-you dialog is dismissed, the contact page must no longer be the
            // current page.
            Assert.NotEqual("ContactPage", app.Page);
        }

        [Fact]
        public void TheHomeRatesTheLastOrderAndDropsItsCard()
        {
            using var app = new AppSession();
            app.SignIn();

            // The signed-in home shows a card for the last unrated order, and tapping it opens the
            // rating dialog.
            app.Tap("Tap UnratedOrderTemplate");
            Assert.Equal("RateAppDialog", app.Page);
            // This taps the element just after the dialog's heading. The asserts expect it to
            // close the dialog without rating: the app returns home, the server holds no rating
            // and the card stays.
            app.Screen.Tap(app.Screen.Find("Rate your order") + 1);
            Assert.Equal("WelcomeLoggedPage", app.Page);
            Assert.Empty(app.ServerState.Ratings);
            Assert.Contains("How was your last Order?", app.Render());

            app.Tap("Tap UnratedOrderTemplate");
            // This taps the element two past the first "Button: " entry, which the asserts below
            // expect to give a rating of 3.
            app.Screen.Tap(app.Screen.Find("Button: ") + 2);
            app.Tap("SUBMIT");

            var rating = Assert.Single(app.ServerState.Ratings);
            Assert.Equal(3, rating.Rating);
            // The rating is tied to the order by its guid, and the stored order must now be
            // flagged Rated.
            Assert.True(app.ServerState.FindOrder(rating.OrderGuid).Rated);
            Assert.Equal("WelcomeLoggedPage", app.Page);
            Assert.DoesNotContain("How was your last Order?", app.Render());
        }

        [Fact]
        public void TheNotificationsListOpensOneAndClearsAfterYes()
        {
            using var app = new AppSession();
            app.SignIn();
            OpenStoreMenu(app);
            app.Screen.Menu();
            app.Tap("Tap Grid: NOTIFICATIONS");
            Assert.Equal("NotificationsPage", app.Page);

            // Tapping the seeded notification's title opens it in a popup, and Back returns to the
            // list.
            app.Tap("Password changed");
            Assert.Equal("NotificationPopup", app.Page);
            Assert.Contains("Your password has been successfully updated.", app.Render());
            app.Screen.Back();

            // Clear asks for confirmation first. NO keeps the list as it was, and YES empties it
            // so that no "Item:" row renders.
            app.Tap("Label: Clear");
            app.Tap("Button: NO");
            Assert.Contains("Password changed", app.Render());

            app.Tap("Label: Clear");
            app.Tap("Button: YES");
            Assert.Equal("NotificationsPage", app.Page);
            Assert.DoesNotContain("Item:", app.Render());
        }

        [Fact]
        public void APageNoticeShowsOnItsPageOpensInFullAndCloses()
        {
            using var app = new AppSession();
            app.SignIn();
            // The signed-in home shows only its own notice. The thin-crust notice appears only
            // after OpenStoreMenu has run.
            Assert.Contains("New hours", app.Render());
            Assert.DoesNotContain("Try our new thin crust!", app.Render());

            app.Tap("View more");
            Assert.Equal("PageMessagePopup", app.Page);
            Assert.Contains("until midnight on Fridays and Saturdays.", app.Render());
            app.Tap("DISMISS");

            // The element after "View more" closes the notice on the page, so its title no longer
            // renders.
            app.Screen.Tap(app.Screen.Find("View more") + 1);
            Assert.DoesNotContain("New hours", app.Render());

            OpenStoreMenu(app);
            Assert.Contains("Try our new thin crust!", app.Render());
            app.Tap("Tap CategoryTemplate: Pizza");
            app.Tap("Tap BannerImage");
            Assert.Equal("VerticalBannerPopup", app.Page);
            // The popup's view model is read inside Invoke, and its Banner is the image name for
            // the Pizza category that was tapped.
            var banner = HeadlessPlatform.Invoke(() => ((VerticalBannerViewModel)app.Screen.CurrentPage.BindingContext).Banner);
            Assert.Equal("banner_pizza_vertical.png", banner);
        }


        // The flyout comes with the store menu: pickup at the first store listed, for now.
        private static void OpenStoreMenu(AppSession app)
        {
            // The location prompt and the now-or-later choice are answered only when Find reports
            // their text. A result above zero counts as present, so a position of 0 is treated as
            // absent.
            app.Tap("SmallActionButtonTemplate: Pickup");
            if (app.Screen.Find("ENABLE LOCATION") > 0)
            {
                app.Tap("ENABLE LOCATION");
            }
            app.Tap("Tap StoreTemplate");
            if (app.Screen.Find("FOR NOW") > 0)
            {
                app.Tap("FOR NOW");
            }
        }

    }
}
