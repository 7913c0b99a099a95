extern alias srv;
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Orders.Host;
using Prism;
using Prism.Ioc;
using Xunit;
using Server = srv::Orders.Server;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Orders.Tests
{
    /// <summary>
    /// The program as it starts: the server stand-in on a free loopback port, a new stand-in
    /// device, and App on the host stand-in's headless platform, pointed at that server.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        readonly WebApplication _server;

        public AppSession()
        {
            Environment.SetEnvironmentVariable("ORDERS_DEVICE_DIR", Directory.CreateTempSubdirectory("orders-device").FullName);
            _server = Server.ServerHost.Start(0);
            HeadlessPlatform.Init();
            HeadlessPlatform.Start(() => new App(new TestPlatform(Server.ServerHost.BaseUrl(_server))));
            Screen = new Screen();
        }

        public Screen Screen { get; }

        public string Page => Screen.CurrentPage.GetType().Name;

        /// <summary>What the server stand-in keeps, for a test's own setup and checks.</summary>
        public Server.ServerState ServerState => Server.ServerHost.State(_server);

        public string Render() => Screen.Render();

        /// <summary>The server stand-in stops: the app's calls from here on find nothing listening.</summary>
        public void StopServer() => _server.StopAsync().GetAwaiter().GetResult();

        public void Tap(string text) => Screen.Tap(text);

        /// <summary>From the guest welcome page: signed in as the demo user, on the logged-in home.</summary>
        public void SignIn()
        {
            Tap("LOGIN");
            LogIn();
            Assert.Equal("WelcomeLoggedPage", Page);
        }

        /// <summary>The login page filled in with the demo user's email and password, and sent.</summary>
        public void LogIn()
        {
            Screen.Type(Screen.Find("Label: Email") + 1, "demo@example.com");
            Screen.Type(Screen.Find("Label: Password") + 1, "Passw0rd1");
            Tap("Button: LOGIN");
        }

        /// <summary>
        /// As a guest: Pickup, a store picked on the map (not by location), Downtown Burbank, for
        /// now: its menu.
        /// </summary>
        public void OpenMenu()
        {
            Tap("PICKUP");
            Tap("SELECT STORE");
            Tap("Pin: Downtown Burbank");
            Tap("Downtown Burbank |");
            Tap("FOR NOW");
            Assert.Equal("StoreMenuPage", Page);
        }

        public void Dispose()
        {
            HeadlessPlatform.Invoke(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(false));
            _server.StopAsync().GetAwaiter().GetResult();
        }

        class TestPlatform : IPlatformInitializer
        {
            readonly string _baseUrl;

            public TestPlatform(string baseUrl) => _baseUrl = baseUrl;

            public void RegisterTypes(IContainerRegistry containerRegistry)
            {
                new PlatformInitializer().RegisterTypes(containerRegistry);
                containerRegistry.RegisterInstance(new Configuration { BaseUrl = _baseUrl });
            }
        }
    }
}
