using System;
using System.IO;
using Orders.Host;
using Xunit;

namespace Orders.Tests
{
    public class OrderHistoryTests
    {
        [Fact]
        public void Explore()
        {
            using var app = new AppSession();
            var log = new System.Text.StringBuilder();
            void R() { log.AppendLine(app.Render()); File.WriteAllText("/tmp/hist/explore.txt", log.ToString()); }
            R();
            app.Tap("LOGIN");
            R();
            app.Screen.Type(5, "demo@example.com");
            app.Screen.Type(7, "Passw0rd1");
            app.Screen.Tap(9);
            HeadlessPlatform.Wait(2);
            R();
            app.Screen.Menu();
            R();
        }
    }
}
