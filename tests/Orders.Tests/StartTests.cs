/*
 * Starts a fresh session without signing in and checks that startup lands on the guest welcome
 * page, with its three order types and its login entry.
 */
using Xunit;

namespace Orders.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheSplashLoadsTheSettingsAndOpensTheGuestWelcomePage()
        {
            using var app = new AppSession();

            Assert.Equal("WelcomePage", app.Page);
            var screen = app.Render();
            Assert.Contains("DELIVERY", screen);
            Assert.Contains("PICKUP", screen);
            Assert.Contains("DINE IN", screen);
            Assert.Contains("LOGIN", screen);
        }
    }
}
