using Orders.Services;
using Orders.ViewModels;
using Orders.Views;
using Prism;
using Prism.Ioc;
using Prism.Navigation;
using Xamarin.Forms;

namespace Orders
{
    /// <summary>
    /// The Prism application under App: it registers the settings, the services and every page
    /// under the name that navigation uses, which is its view model's name.
    /// </summary>
    public abstract class AppBase : PrismApplication
    {
        protected AppBase(IPlatformInitializer initializer) : base(initializer)
        {
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // A platform may bring its own settings.
            if (!containerRegistry.IsRegistered<Configuration>())
                containerRegistry.RegisterInstance(new Configuration());

            containerRegistry.Register<INavigationService, PageNavigationServiceWrapper>(PrismApplicationBase.NavigationServiceName);
            containerRegistry.RegisterSingleton<IDialogServices, DialogServices>();
            containerRegistry.RegisterSingleton<IStorageServices, StorageServices>();
            containerRegistry.RegisterSingleton<ISessionServices, SessionServices>();
            containerRegistry.RegisterSingleton<StoreServices>();
            containerRegistry.RegisterSingleton<LookupServices>();
            containerRegistry.RegisterSingleton<OnboardingServices>();
            containerRegistry.RegisterSingleton<AccountServices>();
            containerRegistry.RegisterSingleton<DiscountServices>();
            containerRegistry.RegisterSingleton<OrderServices>();
            containerRegistry.RegisterSingleton<ContactServices>();
            containerRegistry.RegisterSingleton<TransactionServices>();
            containerRegistry.RegisterSingleton<SettingsServices>();

            containerRegistry.RegisterForNavigation<NavigationPage>();
            Register<FakeSplashPage, FakeSplashViewModel>(containerRegistry);
            Register<WelcomePage, WelcomePageTablet, WelcomeViewModel>(containerRegistry);
            Register<WelcomeLoggedPage, WelcomeLoggedViewModel>(containerRegistry);
        }

        static void Register<TView, TViewModel>(IContainerRegistry containerRegistry)
            => containerRegistry.RegisterForNavigation<TView, TViewModel>(typeof(TViewModel).Name);

        /// <summary>
        /// Pages with a tablet layout: the device's idiom picks the view.
        /// </summary>
        static void Register<TPhoneView, TTabletView, TViewModel>(IContainerRegistry containerRegistry)
        {
            if (Device.Idiom == TargetIdiom.Tablet)
                Register<TTabletView, TViewModel>(containerRegistry);
            else
                Register<TPhoneView, TViewModel>(containerRegistry);
        }
    }
}
