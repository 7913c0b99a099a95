/*
 * A base Prism application that fills the container once at startup. It registers a Configuration
 * unless a platform already did, swaps in a navigation service wrapper, and adds the app's
 * services as single instances. It then maps each page to its view model for navigation. Each page
 * is registered under its view model's type name, so navigating to "LoginViewModel" opens
 * LoginPage, or LoginPageTablet on a tablet. The phone or tablet choice is made once, at
 * registration, from Device.Idiom.
 */
using Orders.Services;
using Orders.ViewModels;
using Orders.Views;
using Prism;
using Prism.Ioc;
using Prism.Mvvm;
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
        /// <summary>
        /// The platform initializer is handed to PrismApplication, which applies it to the
        /// platform's own registrations.
        /// </summary>
        protected AppBase(IPlatformInitializer initializer) : base(initializer)
        {
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // A platform may bring its own settings.
            if (!containerRegistry.IsRegistered<Configuration>())
                containerRegistry.RegisterInstance(new Configuration());

            // The wrapper is registered under Prism's navigation service name, and not as a
            // singleton, so each resolution gets a new instance.
            containerRegistry.Register<INavigationService, PageNavigationServiceWrapper>(PrismApplicationBase.NavigationServiceName);
            // Singletons: every view model that takes one of these gets the same instance, so any
            // state it holds is shared across the whole app.
            containerRegistry.RegisterSingleton<IDialogServices, DialogServices>();
            containerRegistry.RegisterSingleton<IStorageServices, StorageServices>();
            containerRegistry.RegisterSingleton<ISessionServices, SessionServices>();
            // From here on, services are registered by concrete class, not by interface, so
            // consumers depend on the class itself.
            containerRegistry.RegisterSingleton<StoreServices>();
            containerRegistry.RegisterSingleton<LookupServices>();
            containerRegistry.RegisterSingleton<OnboardingServices>();
            containerRegistry.RegisterSingleton<AccountServices>();
            containerRegistry.RegisterSingleton<DiscountServices>();
            containerRegistry.RegisterSingleton<OrderServices>();
            containerRegistry.RegisterSingleton<ContactServices>();
            containerRegistry.RegisterSingleton<TransactionServices>();
            containerRegistry.RegisterSingleton<SettingsServices>();

            // NavigationPage keeps its default navigation name, unlike the pages below, which use
            // their view model's name.
            containerRegistry.RegisterForNavigation<NavigationPage>();
            Register<RootMasterDetailPage, RootMasterDetailViewModel>(containerRegistry);
            Register<FakeSplashPage, FakeSplashViewModel>(containerRegistry);
            // The three-type form registers either a phone or a tablet view under the same view
            // model and the same name.
            Register<WelcomePage, WelcomePageTablet, WelcomeViewModel>(containerRegistry);
            Register<WelcomeLoggedPage, WelcomeLoggedViewModel>(containerRegistry);
            Register<LoginPage, LoginPageTablet, LoginViewModel>(containerRegistry);
            Register<ForgotPasswordPage, ForgotPasswordTablet, ForgotPasswordViewModel>(containerRegistry);
            Register<RegisterPage, RegisterViewModel>(containerRegistry);
            Register<ProfilePage, ProfileViewModel>(containerRegistry);
            Register<ContactPage, ContactPageTablet, ContactViewModel>(containerRegistry);
            // AccountPageTablet uses the two-type form, so it is registered on phones as well.
            Register<AccountPageTablet, AccountViewModel>(containerRegistry);
            Register<PaymentMethodPage, PaymentMethodViewModel>(containerRegistry);
            Register<AddPaymentPage, AddPaymentViewModel>(containerRegistry);
            Register<HostedPaymentPage, HostedPaymentViewModel>(containerRegistry);
            Register<AddressEditPage, AddressEditViewModel>(containerRegistry);
            Register<NewAddressPage, NewAddressViewModel>(containerRegistry);
            Register<BuddyCardPage, BuddyCardViewModel>(containerRegistry);
            Register<RewardsPage, RewardsViewModel>(containerRegistry);
            Register<LoyaltyPage, LoyaltyViewModel>(containerRegistry);
            Register<NotificationsPage, NotificationsViewModel>(containerRegistry);
            Register<SelectStoreMapPage, SelectStoreMapViewModel>(containerRegistry);
            Register<SearchAddressPage, SearchAddressViewModel>(containerRegistry);
            Register<SearchStorePage, SearchStoreViewModel>(containerRegistry);
            // This page's navigation name is "NewStoreMenuViewModel", taken from the view model
            // and not from the page.
            Register<StoreMenuPage, StoreMenuPageTablet, NewStoreMenuViewModel>(containerRegistry);
            Register<CustomizerPage, CustomizerViewModel>(containerRegistry);
            Register<OrderDetailPage, OrderDetailViewModel>(containerRegistry);
            Register<CartUpSellPage, CartUpSellViewModel>(containerRegistry);
            Register<PaymentDetailPage, PaymentDetailViewModel>(containerRegistry);
            Register<DealsPage, DealsViewModel>(containerRegistry);
            Register<DealWizardPage, DealWizardViewModel>(containerRegistry);
            Register<SignupRewardProgramPage, SignupRewardProgramViewModel>(containerRegistry);
            Register<OrderPlacedPage, OrderPlacedPageTablet, OrderPlacedViewModel>(containerRegistry);
            Register<OrderHistoryPage, OrderHistoryViewModel>(containerRegistry);
            Register<OrderPendingPage, OrderPendingViewModel>(containerRegistry);
            Register<TrackOrderPage, TrackOrderViewModel>(containerRegistry);
            Register<WebViewPage, WebViewViewModel>(containerRegistry);

            // A view that binds its view model itself (ViewModelLocator.AutowireViewModel), outside
            // the Views namespace that the naming convention expects.
            ViewModelLocationProvider.Register<UserConfigurationBar, UserConfigurationBarViewModel>();
        }

        /// <summary>
        /// The key is the view model's short type name, so two view models with the same name in
        /// different namespaces would claim the same key.
        /// </summary>
        static void Register<TView, TViewModel>(IContainerRegistry containerRegistry)
            => containerRegistry.RegisterForNavigation<TView, TViewModel>(typeof(TViewModel).Name);

        /// <summary>
        /// Pages with a tablet layout: the device's idiom picks the view.
        /// </summary>
        static void Register<TPhoneView, TTabletView, TViewModel>(IContainerRegistry containerRegistry)
        {
            // The idiom is read at registration time; the view a name opens stays fixed for the
            // rest of the run.
            if (Device.Idiom == TargetIdiom.Tablet)
                Register<TTabletView, TViewModel>(containerRegistry);
            else
                Register<TPhoneView, TViewModel>(containerRegistry);
        }
    }
}
