// Stand-in for Prism.Forms' page navigation (Prism.Navigation.PageNavigationService): no build of
// Prism is served here. It builds pages from the container by their registered names and moves them
// on the application's MainPage, modal stack, NavigationPages and FlyoutPage details.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Behaviors;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Prism.Navigation
{
    /// <summary>
    /// Bound to one page (IPageAware.Page): relative paths and go-back start from that page's
    /// place (its NavigationPage, else the modal stack); with no page, or once that page has left
    /// the screen, from the page on top.
    /// A new page gets, in order: IInitialize.Initialize, IInitializeAsync.InitializeAsync (awaited),
    /// then, once on screen, the page that was shown gets INavigatedAware.OnNavigatedFrom and every
    /// new page OnNavigatedTo, all with the same parameters (NavigationMode New; Back for go-back
    /// and for a path of ".." only). Pages taken off get IDestructible.Destroy.
    /// Each call goes to the page and to its view model.
    /// </summary>
    public class PageNavigationService : INavigationService, IPageAware
    {
        /// <summary>
        /// Above zero while this service moves pages, so the system back handlers stay out.
        /// </summary>
        internal static int OwnMoves;

        readonly IContainerExtension _container;
        readonly IApplicationProvider _applicationProvider;
        readonly IPageBehaviorFactory _pageBehaviorFactory;

        public PageNavigationService(IContainerExtension containerExtension, IApplicationProvider applicationProvider, IPageBehaviorFactory pageBehaviorFactory)
        {
            _container = containerExtension;
            _applicationProvider = applicationProvider;
            _pageBehaviorFactory = pageBehaviorFactory;
        }

        public Page Page { get; set; }

        /// <summary>
        /// An autowired view that is not a page: its page is looked up when navigation starts.
        /// </summary>
        internal Element View { get; set; }

        public Task<INavigationResult> GoBackAsync() => GoBackAsync((INavigationParameters)null);

        public virtual Task<INavigationResult> GoBackAsync(INavigationParameters parameters) => GoBackInternal(parameters, null, true);

        public virtual Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
            => GoBackInternal(parameters, useModalNavigation, animated);

        public Task<INavigationResult> GoBackAsync(params (string Key, object Value)[] parameters) => GoBackAsync(ToParameters(parameters));

        public virtual async Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters = null)
        {
            try
            {
                var current = CurrentPage();
                var nav = current?.Parent as NavigationPage ?? throw new InvalidOperationException("The page is not in a NavigationPage.");
                var p = new NavigationParameters(parameters, NavigationMode.Back);
                var removed = nav.Navigation.NavigationStack.Skip(1).ToList();
                var from = PageUtilities.Leaf(nav.CurrentPage);
                OwnMoves++;
                try
                {
                    await nav.PopToRootAsync();
                }
                finally
                {
                    OwnMoves--;
                }

                PageUtilities.OnNavigatedFrom(from, p);
                PageUtilities.OnNavigatedTo(PageUtilities.Leaf(nav.CurrentPage), p);
                removed.ForEach(PageUtilities.Destroy);
                return new NavigationResult { Success = true };
            }
            catch (Exception ex)
            {
                return new NavigationResult { Exception = ex };
            }
        }

        public Task<INavigationResult> NavigateAsync(Uri uri) => NavigateAsync(uri, null, null, true);

        public Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters) => NavigateAsync(uri, parameters, null, true);

        public virtual Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
            => NavigateInternal(uri.IsAbsoluteUri && !uri.IsFile ? uri.PathAndQuery : uri.OriginalString, parameters, useModalNavigation, animated);

        public Task<INavigationResult> NavigateAsync(Uri uri, params (string Key, object Value)[] parameters) => NavigateAsync(uri, ToParameters(parameters));

        public Task<INavigationResult> NavigateAsync(string name) => NavigateAsync(name, null, null, true);

        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters) => NavigateAsync(name, parameters, null, true);

        public virtual Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
            => NavigateInternal(name, parameters, useModalNavigation, animated);

        public Task<INavigationResult> NavigateAsync(string name, params (string Key, object Value)[] parameters) => NavigateAsync(name, ToParameters(parameters));

        /// <summary>
        /// The path from MainPage to this service's page, e.g.
        /// "/RootMasterDetailViewModel/NavigationPage/NewStoreMenuViewModel"; pages on the modal
        /// stack carry "?useModalNavigation=true".
        /// </summary>
        public string GetNavigationUriPath()
        {
            var target = CurrentPage();
            var main = _applicationProvider.MainPage;
            if (target == null || main == null)
            {
                return string.Empty;
            }

            var segments = new List<string>();
            if (!AppendPath(main, target, false, segments))
            {
                foreach (var modal in main.Navigation.ModalStack)
                {
                    if (AppendPath(modal, target, true, segments))
                    {
                        break;
                    }
                }
            }

            return "/" + string.Join("/", segments);
        }

        /// <summary>
        /// Adds the names of root's branch down to target; the whole branch (and true) when it holds
        /// target. Every page of the modal stack sits below the main branch.
        /// </summary>
        static bool AppendPath(Page root, Page target, bool modal, List<string> segments)
        {
            segments.Add(PageNavigationRegistry.GetName(root.GetType()) + (modal ? "?useModalNavigation=true" : string.Empty));
            if (root == target)
            {
                return true;
            }

            if (root is NavigationPage nav)
            {
                foreach (var page in nav.Navigation.NavigationStack)
                {
                    segments.Add(PageNavigationRegistry.GetName(page.GetType()));
                    if (page == target)
                    {
                        return true;
                    }
                }

                return false;
            }

            if (root is FlyoutPage flyout && flyout.Detail != null)
            {
                return AppendPath(flyout.Detail, target, false, segments);
            }

            return false;
        }

        async Task<INavigationResult> GoBackInternal(INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            try
            {
                var current = CurrentPage() ?? throw new InvalidOperationException("There is no page to go back from.");
                var p = new NavigationParameters(parameters, NavigationMode.Back);
                var removed = new List<Page>();
                var revealed = await StepBack(current, useModalNavigation, animated, removed);
                PageUtilities.OnNavigatedFrom(PageUtilities.Leaf(removed[0]), p);
                PageUtilities.OnNavigatedTo(revealed, p);
                removed.ForEach(PageUtilities.Destroy);
                return new NavigationResult { Success = true };
            }
            catch (Exception ex)
            {
                return new NavigationResult { Exception = ex };
            }
        }

        async Task<INavigationResult> NavigateInternal(string path, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            try
            {
                var segments = (path.Contains("://") ? new Uri(path).PathAndQuery : path).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                var current = path.StartsWith("/") ? null : CurrentPage();
                var from = current == null ? TopPage() : PageUtilities.Leaf(current.Parent is NavigationPage shown ? shown.CurrentPage : current);
                var removed = new List<Page>();
                var p = new NavigationParameters(parameters, NavigationMode.New);

                // "..": one page back per segment; the last is animated only when nothing follows.
                int backs = segments.TakeWhile(s => s == "..").Count();
                segments.RemoveRange(0, backs);
                if (backs > 0 && current == null)
                {
                    throw new InvalidOperationException("'..' needs a page to go back from.");
                }

                for (int i = 0; i < backs; i++)
                {
                    current = await StepBack(current, null, animated && i == backs - 1 && segments.Count == 0, removed);
                }

                if (segments.Count == 0)
                {
                    p.Mode = NavigationMode.Back;
                    PageUtilities.OnNavigatedFrom(from, p);
                    PageUtilities.OnNavigatedTo(current, p);
                    removed.ForEach(PageUtilities.Destroy);
                    return new NavigationResult { Success = true };
                }

                // Builds every page first (each one initialized), putting each inside the one
                // before where that one is new (NavigationPage, FlyoutPage); moves on the live
                // screen are collected and made after.
                var created = new List<Page>();
                var moves = new List<Func<Task>>();
                NavigationPage host = null;
                Page previous = null;
                foreach (var segment in segments)
                {
                    var name = segment.Split('?')[0];
                    bool? modal = segment.Contains("useModalNavigation=true") ? true : previous == null ? useModalNavigation : null;
                    var page = await CreatePage(name, p);
                    created.Add(page);
                    if (previous is NavigationPage newNav)
                    {
                        await newNav.PushAsync(page, false);
                        host = newNav;
                    }
                    else if (previous is FlyoutPage newFlyout)
                    {
                        newFlyout.Detail = page;
                        host = null;
                    }
                    else if (previous == null && current == null)
                    {
                        moves.Add(() => SetMainPage(page, removed));
                    }
                    else if (previous == null && current is FlyoutPage flyout && modal != true)
                    {
                        moves.Add(() => SetDetail(flyout, page, removed));
                    }
                    else
                    {
                        var nav = previous == null ? current as NavigationPage ?? current.Parent as NavigationPage : host;
                        if (modal != true && nav != null)
                        {
                            moves.Add(() => nav.PushAsync(page, animated));
                            host = nav;
                        }
                        else
                        {
                            moves.Add(() => _applicationProvider.MainPage.Navigation.PushModalAsync(page, animated));
                            host = null;
                        }
                    }

                    previous = page;
                }

                OwnMoves++;
                try
                {
                    foreach (var move in moves)
                    {
                        await move();
                    }
                }
                finally
                {
                    OwnMoves--;
                }

                PageUtilities.OnNavigatedFrom(from, p);
                foreach (var page in created)
                {
                    PageUtilities.OnNavigatedTo(page, p);
                }

                removed.ForEach(PageUtilities.Destroy);
                return new NavigationResult { Success = true };
            }
            catch (Exception ex)
            {
                return new NavigationResult { Exception = ex };
            }
        }

        /// <summary>
        /// Takes off the page on top of page's NavigationPage when that holds more than one page
        /// (unless useModalNavigation is true), else the top modal page (unless it is false).
        /// Returns the page now shown.
        /// </summary>
        async Task<Page> StepBack(Page page, bool? useModalNavigation, bool animated, List<Page> removed)
        {
            OwnMoves++;
            try
            {
                if (useModalNavigation != true && page.Parent is NavigationPage nav && nav.Navigation.NavigationStack.Count > 1)
                {
                    removed.Add(nav.CurrentPage);
                    await nav.PopAsync(animated);
                    return PageUtilities.Leaf(nav.CurrentPage);
                }

                var main = _applicationProvider.MainPage;
                if (useModalNavigation == false || main == null || main.Navigation.ModalStack.Count == 0)
                {
                    throw new InvalidOperationException("There is no page to go back to.");
                }

                removed.Add(await main.Navigation.PopModalAsync(animated));
                return TopPage();
            }
            finally
            {
                OwnMoves--;
            }
        }

        async Task SetMainPage(Page page, List<Page> removed)
        {
            var main = _applicationProvider.MainPage;
            if (main != null)
            {
                while (main.Navigation.ModalStack.Count > 0)
                {
                    removed.Add(await main.Navigation.PopModalAsync(false));
                }

                removed.Add(main);
            }

            _applicationProvider.MainPage = page;
        }

        Task SetDetail(FlyoutPage flyout, Page page, List<Page> removed)
        {
            if (flyout.Detail != null)
            {
                removed.Add(flyout.Detail);
            }

            flyout.Detail = page;
            flyout.IsPresented = false;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Builds the page registered under name, gives it its view model and the page behaviors,
        /// and runs the view model's Initialize and InitializeAsync.
        /// </summary>
        async Task<Page> CreatePage(string name, INavigationParameters parameters)
        {
            if (!PageNavigationRegistry.IsRegistered(name))
            {
                throw new InvalidOperationException($"No page is registered for navigation under the name '{name}'.");
            }

            var page = (Page)_container.Resolve(typeof(object), name);
            if (ViewModelLocator.GetAutowireViewModel(page) == null)
            {
                ViewModelLocator.SetAutowireViewModel(page, true);
            }

            _pageBehaviorFactory.ApplyPageBehaviors(page);
            await PageUtilities.InitializeAsync(page, parameters);
            return page;
        }

        /// <summary>
        /// This service's page while it is on screen, else the page on top.
        /// </summary>
        Page CurrentPage()
        {
            var page = Page ?? PageUtilities.FindPage(View);
            return page?.Parent != null ? page : TopPage();
        }

        Page TopPage()
        {
            var main = _applicationProvider.MainPage;
            if (main == null)
            {
                return null;
            }

            var modals = main.Navigation.ModalStack;
            return PageUtilities.Leaf(modals.Count > 0 ? modals[modals.Count - 1] : main);
        }

        static INavigationParameters ToParameters((string Key, object Value)[] parameters)
        {
            var result = new NavigationParameters();
            foreach (var (key, value) in parameters ?? new (string, object)[0])
            {
                result.Add(key, value);
            }

            return result;
        }
    }

    /// <summary>
    /// The names pages were registered under for navigation.
    /// </summary>
    internal static class PageNavigationRegistry
    {
        static readonly Dictionary<string, Type> Pages = new Dictionary<string, Type>();

        public static void Register(string name, Type view) => Pages[name] = view;

        public static bool IsRegistered(string name) => Pages.ContainsKey(name);

        public static string GetName(Type view) => Pages.FirstOrDefault(p => p.Value == view).Key ?? view.Name;
    }

    /// <summary>
    /// Calls the navigation interfaces on a page and on its own view model (not on one it only
    /// inherits from its parent).
    /// </summary>
    internal static class PageUtilities
    {
        public static Page Leaf(Page page)
        {
            if (page is NavigationPage nav && nav.CurrentPage != null)
            {
                return Leaf(nav.CurrentPage);
            }

            if (page is FlyoutPage flyout && flyout.Detail != null)
            {
                return Leaf(flyout.Detail);
            }

            return page;
        }

        public static Page FindPage(Element element)
        {
            while (element != null && !(element is Page))
            {
                element = element.Parent;
            }

            return (Page)element;
        }

        public static async Task InitializeAsync(Page page, INavigationParameters parameters)
        {
            Invoke<IInitialize>(page, t => t.Initialize(parameters));
            foreach (var target in Targets(page))
            {
                if (target is IInitializeAsync initializeAsync)
                {
                    await initializeAsync.InitializeAsync(parameters);
                }
            }
        }

        public static void OnNavigatedFrom(Page page, INavigationParameters parameters)
            => Invoke<INavigatedAware>(page, t => t.OnNavigatedFrom(parameters));

        public static void OnNavigatedTo(Page page, INavigationParameters parameters)
            => Invoke<INavigatedAware>(page, t => t.OnNavigatedTo(parameters));

        /// <summary>
        /// Destroys page and every page it holds.
        /// </summary>
        public static void Destroy(Page page)
        {
            var children = page is NavigationPage nav ? nav.Navigation.NavigationStack.ToList()
                : page is FlyoutPage flyout ? new List<Page> { flyout.Flyout, flyout.Detail }
                : new List<Page>();
            children.Where(c => c != null).ToList().ForEach(Destroy);
            Invoke<IDestructible>(page, t => t.Destroy());
        }

        /// <summary>
        /// A page the system back button took off (popped), showing shown.
        /// </summary>
        public static void SystemWentBack(Page popped, Page shown)
        {
            var p = new NavigationParameters(null, NavigationMode.Back);
            OnNavigatedFrom(Leaf(popped), p);
            OnNavigatedTo(Leaf(shown), p);
            Destroy(popped);
        }

        public static void Invoke<T>(Page page, Action<T> action)
        {
            foreach (var target in Targets(page))
            {
                if (target is T t)
                {
                    action(t);
                }
            }
        }

        static IEnumerable<object> Targets(Page page)
        {
            if (page == null)
            {
                yield break;
            }

            yield return page;
            var viewModel = page.BindingContext;
            if (viewModel != null && viewModel != page && viewModel != page.Parent?.BindingContext)
            {
                yield return viewModel;
            }
        }
    }
}
