// Stand-in for Prism.Forms' application classes (Prism.PrismApplicationBase and the Unity
// PrismApplication): no build of Prism is served here.
using Prism.Behaviors;
using Prism.Common;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Prism
{
    /// <summary>
    /// What a platform head registers before the app's own types (device services).
    /// </summary>
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }

    /// <summary>
    /// On construction: creates the container, registers the required types, then the platform
    /// initializer's types, then the app's (RegisterTypes), makes NavigationService, and calls
    /// OnInitialized.
    /// </summary>
    public abstract class PrismApplicationBase : Application
    {
        /// <summary>
        /// The name INavigationService is registered under; register another type under it to
        /// replace the page navigation service.
        /// </summary>
        public const string NavigationServiceName = "PageNavigationService";

        internal static IContainerExtension CurrentContainer;

        protected PrismApplicationBase(IPlatformInitializer initializer = null)
        {
            PlatformInitializer = initializer;
            var container = CreateContainerExtension();
            CurrentContainer = container;
            container.RegisterInstance(typeof(IContainerExtension), container);
            container.RegisterInstance(typeof(IContainerProvider), container);
            RegisterRequiredTypes(container);
            PlatformInitializer?.RegisterTypes(container);
            RegisterTypes(container);
            Container = container;
            NavigationService = CreateNavigationService(null);
            ModalPopped += OnModalPopped;
            OnInitialized();
        }

        public IContainerProvider Container { get; }

        protected INavigationService NavigationService { get; set; }

        protected IPlatformInitializer PlatformInitializer { get; }

        protected abstract IContainerExtension CreateContainerExtension();

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();

        protected virtual void RegisterRequiredTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IApplicationProvider, ApplicationProvider>();
            containerRegistry.RegisterSingleton<IEventAggregator, EventAggregator>();
            containerRegistry.RegisterSingleton<IPageDialogService, PageDialogService>();
            containerRegistry.RegisterSingleton<IPageBehaviorFactory, PageBehaviorFactory>();
            containerRegistry.Register<INavigationService, PageNavigationService>(NavigationServiceName);
        }

        /// <summary>
        /// A navigation service bound to the page that holds element (none: the page on top).
        /// </summary>
        internal static INavigationService CreateNavigationService(Element element)
        {
            var navigationService = CurrentContainer.Resolve<INavigationService>(NavigationServiceName);
            if (element is Page page && navigationService is IPageAware pageAware)
            {
                pageAware.Page = page;
            }
            else if (navigationService is PageNavigationService pageNavigationService)
            {
                pageNavigationService.View = element;
            }

            return navigationService;
        }

        /// <summary>
        /// A modal page that the system back button closed.
        /// </summary>
        void OnModalPopped(object sender, ModalPoppedEventArgs e)
        {
            if (PageNavigationService.OwnMoves == 0)
            {
                var modals = MainPage.Navigation.ModalStack;
                PageUtilities.SystemWentBack(e.Modal, modals.Count > 0 ? modals[modals.Count - 1] : MainPage);
            }
        }
    }

    /// <summary>
    /// The Prism application whose container is Unity.
    /// </summary>
    public abstract class PrismApplication : PrismApplicationBase
    {
        protected PrismApplication(IPlatformInitializer initializer = null) : base(initializer)
        {
        }

        protected override IContainerExtension CreateContainerExtension() => new UnityContainerExtension();
    }
}
