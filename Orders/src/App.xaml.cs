/*
 * Runs once Prism calls OnInitialized, setting up the app in sequence: App Center analytics and
 * crash reporting, OneSignal push with a permission prompt and an opened-notification handler,
 * culture settings, XAML resources, image loading, then the view-model container and the first
 * navigation.
 */
using UXDivers.Grial;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using OneSignalSDK.Xamarin;
using OneSignalSDK.Xamarin.Core;
using Orders.Resx;
using Orders.ViewModels;
using Prism;
using Syncfusion.Licensing;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading;
using FFImageLoading.Config;

namespace Orders
{
    public partial class App : AppBase
    {
        /// <summary>
        /// Passes a null initializer, so no platform-specific registrations are added.
        /// </summary>
        public App() : this(null)
        {
        }

        public App(IPlatformInitializer initializer) : base(initializer)
        {
        }

        protected override void OnInitialized()
        {
            // Lets Grial's eval expressions in XAML resolve ElementPositionHelper.
            EvalExtension.AddKnownType(typeof(ElementPositionHelper));

            // Start analytics and crash monitoring
            string iosAppCenterIdentifier = Configuration.AppCenterIos;
            string androidAppCenterIdentifier = Configuration.AppCenterAndroid;

            // App Center reads this "ios=…;android=…" string and uses the secret for the running
            // platform.
            AppCenter.Start($"ios={iosAppCenterIdentifier};" +
                            $"android={androidAppCenterIdentifier}", typeof(Analytics), typeof(Crashes));

            // OneSignal Initialization
            OneSignal.Default.Initialize(Configuration.OneSignalIdentifer);

            OneSignal.Default.PromptForPushNotificationsWithUserResponse();

            OneSignal.Default.NotificationOpened += NotificationOpened;

            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");
            CultureHelper.InitializeCultureSettings();

            // Runs before the string resources are set, so the XAML-loaded dictionary exists and
            // keeps that entry.
            InitializeComponent();

            // Image-loading callbacks run on the UI thread, so they can update views directly.
            var config = new FFImageLoading.Config.Configuration() { ExecuteCallbacksOnUIThread = true };

            ImageService.Instance
                .Initialize(config);

            Resources["DefaultStringResources"] = new AppResources();

            ViewModelBase.Configure(Container);

            // Not awaited, because OnInitialized returns void.
            NavigationService.NavigateAsync("FakeSplashViewModel", animated: false, useModalNavigation: true);
        }

        private void NotificationOpened(NotificationOpenedResult result)
        {
        }
    }
}
