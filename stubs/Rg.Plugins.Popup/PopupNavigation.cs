// Stand-in for Rg.Plugins.Popup's PopupNavigation: a stack of popups shown above the app's pages.
// Pushing parents the page to the application (so resources and bindings resolve) and makes it
// appear; popping or removing makes it disappear, so its OnDisappearing runs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        Task PopAllAsync(bool animate = true);

        Task RemovePageAsync(PopupPage page, bool animate = true);
    }

    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigationImpl();
    }

    internal class PopupNavigationImpl : IPopupNavigation
    {
        private readonly List<PopupPage> _stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => _stack.ToList();

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            return OnMainThread(() =>
            {
                if (_stack.Contains(page))
                {
                    throw new InvalidOperationException("The page has been pushed already.");
                }

                page.Parent = Application.Current;
                _stack.Add(page);
                ((IPageController)page).SendAppearing();
            });
        }

        public Task PopAsync(bool animate = true)
        {
            // The page on top now is the one that goes, even when the caller pushes another
            // popup before the animated close ends.
            var page = _stack.LastOrDefault();
            return OnMainThread(animate, () =>
            {
                if (page == null)
                {
                    throw new InvalidOperationException("No page in PopupStack.");
                }

                if (_stack.Contains(page))
                {
                    Remove(page);
                }
            });
        }

        public Task PopAllAsync(bool animate = true)
        {
            return OnMainThread(animate, () =>
            {
                // Only the pages present now are closed, top first; a popup pushed by a closing
                // page's handlers stays.
                var pages = _stack.ToList();
                pages.Reverse();
                foreach (var page in pages)
                {
                    Remove(page);
                }
            });
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            return OnMainThread(animate, () =>
            {
                if (!_stack.Contains(page))
                {
                    throw new InvalidOperationException("The page has not been pushed yet or has been removed already.");
                }

                Remove(page);
            });
        }

        private void Remove(PopupPage page)
        {
            // Taken off the stack first, so handlers run by OnDisappearing see the new stack.
            _stack.Remove(page);
            ((IPageController)page).SendDisappearing();
            page.Parent = null;
        }

        // An animated close ends after the caller's next steps, as the disappearing animation
        // runs first: the page goes (and its OnDisappearing runs) on a later turn of the UI thread.
        private static async Task OnMainThread(bool animate, Action action)
        {
            if (animate)
            {
                await Task.Yield();
            }

            await OnMainThread(action);
        }

        private static Task OnMainThread(Action action)
        {
            if (Device.IsInvokeRequired)
            {
                return Device.InvokeOnMainThreadAsync(action);
            }

            try
            {
                action();
                return Task.CompletedTask;
            }
            catch (Exception ex)
            {
                return Task.FromException(ex);
            }
        }
    }
}
