/*
 * Decorates a Prism navigation service so that failures reach callers as exceptions. Every
 * navigate and go-back overload forwards to the wrapped service and rethrows any Exception carried
 * in the returned result. Page access passes through by casting the wrapped service to IPageAware,
 * so that service must implement it. CanGoBack takes its answer from the text of the navigation
 * URI path, not from a page stack.
 */
using Prism.Behaviors;
using Prism.Common;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Navigation.Xaml;
using Prism.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Orders
{
    public class NavigationServiceWrapper : INavigationService, IPageAware
    {
        /// <summary>
        /// The inner service that does the real navigation; every member delegates to it.
        /// </summary>
        private readonly INavigationService _navigationService;

        public NavigationServiceWrapper(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        /// <summary>
        /// Reads and writes the page on the inner service; the cast throws InvalidCastException if
        /// the inner service is not IPageAware.
        /// </summary>
        public Page Page
        {
            get { return ((IPageAware)_navigationService).Page; }
            set { ((IPageAware)_navigationService).Page = value; }
        }

        /// <summary>
        /// Answers from the path text whether at least one page lies behind the current one,
        /// counting only pages after the last NavigationPage segment.
        /// </summary>
        public bool CanGoBack()
        {
            string path = _navigationService.GetNavigationUriPath();
            // With no path there is nothing to go back to.
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            // Pages before the last NavigationPage belong to an outer stack and do not count; if
            // no NavigationPage appears, scanning starts at the beginning of the path.
            int index = path.LastIndexOf("NavigationPage", StringComparison.Ordinal);
            if (index < 0)
            {
                index = 0;
            }

            // This moves to the slash that ends the NavigationPage segment, or to the first slash
            // when there is none. For /A/B, index becomes 0 and another slash follows at 2, so the
            // result is true; for /A no later slash exists, so it is false.
            index = path.IndexOf('/', index);
            // ensure that there is another nagivation behind the current page
            // /Main/Navigation/CurrentPage -> return false;
            // /Main/Navigation/CurrentPage/LastPage -> return true
            return index >= 0 && index + 1 < path.Length && path.IndexOf('/', index + 1) > 0;
        }

        public string GetNavigationUriPath()
        {
            return _navigationService.GetNavigationUriPath();
        }

        /// <summary>
        /// Each overload awaits the inner call and throws the result's Exception if it has one. A
        /// result without an exception is returned unchanged, even when its Success is false.
        /// </summary>
        public async Task<INavigationResult> GoBackAsync()
        {
            var result = await _navigationService.GoBackAsync();
            if (result.Exception != null)
            {
                throw result.Exception;
            }

            return result;
        }

        public async Task<INavigationResult> GoBackAsync(INavigationParameters parameters)
        {
            var result = await _navigationService.GoBackAsync(parameters);
            if (result.Exception != null)
            {
                throw result.Exception;
            }

            return result;
        }

        /// <summary>
        /// The modal flag and animation choice are forwarded unchanged; null leaves the modal
        /// choice to the inner service.
        /// </summary>
        public async Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            var result = await _navigationService.GoBackAsync(parameters, useModalNavigation, animated);
            if (result.Exception != null)
            {
                throw result.Exception;
            }

            return result;
        }

        public async Task<INavigationResult> GoBackAsync(params (string Key, object Value)[] parameters)
        {
            var result = await _navigationService.GoBackAsync(parameters);
            if (result.Exception != null)
            {
                throw result.Exception;
            }

            return result;
        }

        /// <summary>
        /// Returns to the first page of the current stack, with the same rethrow rule.
        /// </summary>
        public async Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters = null)
        {
            var result = await _navigationService.GoBackToRootAsync(parameters);
            if (result.Exception != null)
            {
                throw result.Exception;
            }

            return result;
        }

        public async Task<INavigationResult> NavigateAsync(Uri uri)
        {
            var result = await _navigationService.NavigateAsync(uri);
            if (result.Exception != null)
            {
                throw result.Exception;
            }

            return result;
        }

        public async Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters)
        {
            var result = await _navigationService.NavigateAsync(uri, parameters);
            if (result.Exception != null)
            {
                throw result.Exception;
            }

            return result;
        }

        public async Task<INavigationResult> NavigateAsync(string name)
        {
            var result = await _navigationService.NavigateAsync(name);
            if (result.Exception != null)
            {
                throw result.Exception;
            }

            return result;
        }

        public async Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters)
        {
            var result = await _navigationService.NavigateAsync(name, parameters);
            if (result.Exception != null)
            {
                throw result.Exception;
            }

            return result;
        }

        /// <summary>
        /// A call giving only a name binds to NavigateAsync(string), because C# prefers an overload
        /// that needs no default arguments. This one runs only when at least one optional argument
        /// is passed.
        /// </summary>
        public async Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            var result = await _navigationService.NavigateAsync(name, parameters, useModalNavigation, animated);
            if (result.Exception != null)
            {
                throw result.Exception;
            }

            return result;
        }

        public async Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            var result = await _navigationService.NavigateAsync(uri, parameters, useModalNavigation, animated);
            if (result.Exception != null)
            {
                throw result.Exception;
            }

            return result;
        }

        /// <summary>
        /// A call with a name and no pairs still binds to NavigateAsync(string), since C# prefers
        /// the normal form over an expanded params form. This overload runs only when at least one
        /// pair or an explicit array is passed.
        /// </summary>
        public async Task<INavigationResult> NavigateAsync(string name, params (string Key, object Value)[] parameters)
        {
            var result = await _navigationService.NavigateAsync(name, parameters);
            if (result.Exception != null)
            {
                throw result.Exception;
            }

            return result;
        }

        public async Task<INavigationResult> NavigateAsync(Uri uri, params (string Key, object Value)[] parameters)
        {
            var result = await _navigationService.NavigateAsync(uri, parameters);
            if (result.Exception != null)
            {
                throw result.Exception;
            }

            return result;
        }
    }
}
