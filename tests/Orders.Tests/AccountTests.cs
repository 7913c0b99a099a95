using Orders.Host;
using Orders.Services;
using Prism;
using Prism.Ioc;
using Xamarin.Forms;
using Xunit;

namespace Orders.Tests
{
    /// <summary>
    /// The account jobs, from the guest welcome page: sign in, register, forgot password, profile,
    /// change password, delete profile, logout and the flyout menu.
    /// </summary>
    public class AccountTests
    {
        const string Demo = "demo@example.com";
        const string DemoPassword = "Passw0rd1";
        /// <summary>
        /// The same message appears for a wrong password, for a deleted account and for a password
        /// that has been replaced, so the tests below match this one text for all three.
        /// </summary>
        const string Incorrect = "The username or password you entered is incorrect.";

        [Fact]
        public void SignInStoresTheUserAndSignsInAgainSilentlyAfterA401()
        {
            using var app = new AppSession();
            app.Tap("LOGIN");

            // The "Button: " prefix picks the button's line of the render rather than other lines
            // containing LOGIN, and with both fields empty it gives the required-fields alert.
            app.Tap("Button: LOGIN");
            Assert.Contains("Complete required fields", Alert(app));

            SignIn(app, Demo, "Wrong1234");
            Assert.Contains(Incorrect, Alert(app));

            SignIn(app, Demo, DemoPassword);
            Assert.Equal("WelcomeLoggedPage", app.Page);
            Assert.Contains(Demo, app.Render());

            // The server no longer knows the token: the profile's load is answered 401, signs in
            // again with the stored credentials and is retried once.
            var storage = Storage();
            storage.UserToken = "expired";
            app.Tap("Tap Grid: " + Demo);
            Assert.Equal("ProfilePage", app.Page);
            Assert.Contains("Entry: Demo", app.Render());
            // A token other than the planted one shows that the silent sign-in wrote its new token
            // back to storage.
            Assert.NotEqual("expired", storage.UserToken);
        }

        [Fact]
        public void RegisterCreatesAUserWhoCanThenSignIn()
        {
            using var app = new AppSession();
            app.Tap("LOGIN");
            app.Tap("SIGNUP");

            app.Tap("Button: CREATE");
            Assert.Contains("Complete required fields", Alert(app));

            Fill(app, "First Name", "Ann");
            Fill(app, "Last Name", "Lee");
            Fill(app, "Email", Demo);
            Fill(app, "Mobile Number", "555 222-3333");
            Fill(app, "Password", "Secret123");
            app.Tap("Button: CREATE");
            // The demo email is already registered, so only the email is retyped below, and the
            // other fields keep what was typed here.
            Assert.Contains("An account with this email already exists", Alert(app));

            Fill(app, "Email", "ann@example.com");
            app.Tap("Button: CREATE");
            // A successful registration goes back to the login page rather than signing in, which
            // is why SignIn follows.
            Assert.Equal("LoginPage", app.Page);

            SignIn(app, "ann@example.com", "Secret123");
            Assert.Equal("WelcomeLoggedPage", app.Page);
            Assert.Contains("ann@example.com", app.Render());
        }

        [Fact]
        public void ForgotPasswordSendsTheResetRequestForAKnownEmail()
        {
            using var app = new AppSession();
            app.Tap("LOGIN");
            app.Tap("Forgot your password?");

            Fill(app, "Email", "nobody@example.com");
            app.Tap("SEND");
            Assert.Contains("No account was found for that email", Alert(app));
            Assert.Equal("ForgotPasswordPage", app.Page);

            Fill(app, "Email", Demo);
            app.Tap("SEND");
            Assert.Contains("A reset password request has been sent", Alert(app));
            Assert.Equal("LoginPage", app.Page);
        }

        [Fact]
        public void ProfileEditIsSavedAndShownOnTheNextLoad()
        {
            using var app = SignedIn();
            app.Tap("Tap Grid: " + Demo);

            Fill(app, "First Name", "");
            app.Tap("SAVE");
            Assert.Contains("Complete required fields", Alert(app));

            Fill(app, "First Name", "Dana");
            Fill(app, "Company", "Acme");
            app.Tap("SAVE");
            Assert.Contains("Profile updated successfully", Alert(app));
            // After a save the app returns to the logged-in home, so reopening the profile below
            // loads it again.
            Assert.Equal("WelcomeLoggedPage", app.Page);

            app.Tap("Tap Grid: " + Demo);
            var profile = app.Render();
            Assert.Contains("Entry: Dana", profile);
            Assert.Contains("Entry: Acme", profile);
        }

        [Fact]
        public void ChangePasswordNeedsTheCurrentOneAndThenSignInTakesTheNewOne()
        {
            using var app = SignedIn();
            app.Tap("Tap Grid: " + Demo);
            app.Tap("CHANGE PASSWORD");
            Assert.Equal("ChangePasswordDialog", app.Page);

            Fill(app, "Current Password", "Wrong1234");
            Fill(app, "New Password", "Newpass12");
            app.Tap("SAVE");
            Assert.Contains("The current password is not correct", Alert(app));

            // Only the current password is retyped here; the new-password entry still holds
            // Newpass12 from the first attempt.
            Fill(app, "Current Password", DemoPassword);
            app.Tap("SAVE");
            Assert.Contains("Your password has been changed", Alert(app));
            Assert.Equal("ProfilePage", app.Page);

            app.Screen.Back();
            app.Tap("LOGOUT");
            app.Tap("LOGIN");
            SignIn(app, Demo, DemoPassword);
            // The old password no longer signs in, which shows the change reached the server.
            Assert.Contains(Incorrect, Alert(app));
            SignIn(app, Demo, "Newpass12");
            Assert.Equal("WelcomeLoggedPage", app.Page);
        }

        [Fact]
        public void DeleteProfileRemovesTheAccountAfterConfirmation()
        {
            using var app = SignedIn();
            app.Tap("Tap Grid: " + Demo);

            app.Tap("DELETE PROFILE");
            app.Tap("Button: No");
            Assert.Equal("ProfilePage", app.Page);

            app.Tap("DELETE PROFILE");
            app.Tap("Button: Yes");
            Assert.Equal("WelcomePage", app.Page);
            // Deleting the profile also signs the user out, so the stored token is gone.
            Assert.Null(Storage().UserToken);

            app.Tap("LOGIN");
            SignIn(app, Demo, DemoPassword);
            // The account itself was removed on the server, not only the local session.
            Assert.Contains(Incorrect, Alert(app));
        }

        [Fact]
        public void LogoutFromTheHomeClearsTheSession()
        {
            using var app = SignedIn();

            app.Tap("LOGOUT");
            Assert.Equal("WelcomePage", app.Page);
            Assert.Null(Storage().UserToken);
            Assert.Null(Storage().UserData);
        }

        [Fact]
        public void TheFlyoutMenuOpensItsPagesForAGuestAndASignedInUser()
        {
            using var app = new AppSession();
            app.OpenMenu();

            app.Screen.Menu();
            var guest = app.Render();
            Assert.Contains("CONTACT US", guest);
            Assert.DoesNotContain("LOGOUT", guest);
            app.Tap("Tap Grid: LOGIN");
            SignIn(app, Demo, DemoPassword);
            // Signing in from the flyout lands on MainMenuPage, whose render then lists LOGOUT in
            // place of LOGIN.
            Assert.Equal("MainMenuPage", app.Page);

            var signed = app.Render();
            Assert.DoesNotContain("Tap Grid: LOGIN", signed);
            Assert.Contains("Tap Grid: LOGOUT", signed);
            app.Tap("Tap Grid: CONTACT US");
            Assert.Equal("ContactPage", app.Page);
            app.Screen.Back();
            app.Tap("Tap Grid: ORDER HISTORY");
            Assert.Equal("OrderHistoryPage", app.Page);
            app.Screen.Back();
            app.Tap("Tap Grid: HOME");
            Assert.Equal("WelcomeLoggedPage", app.Page);

            app.Screen.Menu();
            app.Tap("Tap Grid: LOGOUT");
            Assert.Equal("WelcomePage", app.Page);
            Assert.Null(Storage().UserToken);
        }

        /// <summary>
        /// Unlike AppSession.SignIn, this does not assert the landing page, and the caller owns the
        /// returned session and must dispose of it.
        /// </summary>
        static AppSession SignedIn()
        {
            var app = new AppSession();
            app.Tap("LOGIN");
            SignIn(app, Demo, DemoPassword);
            return app;
        }

        static void SignIn(AppSession app, string email, string password)
        {
            Fill(app, "Email", email);
            Fill(app, "Password", password);
            app.Tap("Button: LOGIN");
        }

        /// <summary>Types into the entry that follows the line with the label.</summary>
        static void Fill(AppSession app, string label, string text) => app.Screen.Type(app.Screen.Find(label) + 1, text);

        /// <summary>The alert on top, then closed with its first button.</summary>
        static string Alert(AppSession app)
        {
            // The render is taken before the tap, so the returned text still holds the alert's
            // message for the caller to check.
            var screen = app.Render();
            Assert.Contains("1 Dialog:", screen);
            app.Tap("Button: ");
            return screen;
        }

        /// <summary>
        /// Resolves through HeadlessPlatform.Invoke from the running App's Prism container, so
        /// assertions read the storage service the app itself resolves.
        /// </summary>
        static IStorageServices Storage() => HeadlessPlatform.Invoke(() => ((PrismApplicationBase)Application.Current).Container.Resolve<IStorageServices>());
    }
}
