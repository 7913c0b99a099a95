// Host stand-in: what the phone's web view renderer does with a WebView's address. When the view is
// on screen it asks the page with Navigating (the app may cancel), loads it over HTTP, asks again
// for each redirect as Android's WebViewClient does, and reports Navigated at the end.
using System;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Orders.Host
{
    internal static class WebViewLoader
    {
        private static readonly HttpClient Http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        private static readonly ConditionalWeakTable<WebView, string> Loaded = new ConditionalWeakTable<WebView, string>();

        /// <summary>Loads the address of each web view shown on the page that has not loaded it yet.</summary>
        public static void Update(Page page)
        {
            foreach (var web in page.Descendants().OfType<WebView>().Where(IsShown))
            {
                var url = (web.Source as UrlWebViewSource)?.Url;
                if (!string.IsNullOrEmpty(url) && !(Loaded.TryGetValue(web, out var last) && last == url))
                {
                    Loaded.AddOrUpdate(web, url);
                    Load(web, url);
                }
            }
        }

        private static bool IsShown(Element element) =>
            element == null || element is Page || (!(element is VisualElement visual) || visual.IsVisible) && IsShown(element.Parent);

        private static async void Load(WebView web, string url)
        {
            var controller = (IWebViewController)web;
            while (true)
            {
                var source = new UrlWebViewSource { Url = url };
                var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, url);
                controller.SendNavigating(navigating);
                if (navigating.Cancel)
                {
                    return;
                }

                var result = WebNavigationResult.Success;
                string next = null;
                try
                {
                    using (var response = await Http.GetAsync(url))
                    {
                        var location = response.Headers.Location;
                        if ((int)response.StatusCode >= 300 && (int)response.StatusCode < 400 && location != null)
                        {
                            next = new Uri(new Uri(url), location).ToString();
                        }
                        else if (!response.IsSuccessStatusCode)
                        {
                            result = WebNavigationResult.Failure;
                        }
                    }
                }
                catch (HttpRequestException)
                {
                    result = WebNavigationResult.Failure;
                }

                if (next == null)
                {
                    controller.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url, result));
                    return;
                }

                url = next;
            }
        }
    }
}
