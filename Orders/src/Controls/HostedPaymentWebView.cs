/*
 * Watches every navigation of the hosted payment page and parses the address query into a
 * dictionary. When the query holds the status key, the navigation is cancelled so the return page
 * never loads, and the whole dictionary goes to the bound command; other navigations go ahead
 * untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Orders
{
    /// <summary>
    /// The card processor's hosted payment page. When the page sends the browser to the return
    /// address (a query carrying HostedPaymentStatus), that navigation is cancelled and
    /// HpCallbackCommand gets the query values as a Dictionary&lt;string, string&gt;.
    /// </summary>
    public class HostedPaymentWebView : WebView
    {
        private const string StatusKey = "HostedPaymentStatus";

        public static readonly BindableProperty HpCallbackCommandProperty = BindableProperty.Create(nameof(HpCallbackCommand),
            typeof(ICommand), typeof(HostedPaymentWebView), null);

        public ICommand HpCallbackCommand
        {
            get { return (ICommand)GetValue(HpCallbackCommandProperty); }
            set { SetValue(HpCallbackCommandProperty, value); }
        }

        public HostedPaymentWebView()
        {
            Navigating += OnNavigating;
        }

        private void OnNavigating(object sender, WebNavigatingEventArgs e)
        {
            var values = ParseQuery(e.Url);
            if (values.ContainsKey(StatusKey))
            {
                e.Cancel = true;
                HpCallbackCommand?.Execute(values);
            }
        }

        private static Dictionary<string, string> ParseQuery(string url)
        {
            var values = new Dictionary<string, string>();
            // A null address gives -1, so a null address and an address with no query both yield
            // an empty dictionary.
            var start = url?.IndexOf('?') ?? -1;
            if (start < 0)
            {
                return values;
            }

            foreach (var pair in url.Substring(start + 1).Split('&').Where(x => x.Length > 0))
            {
                // Splitting at the first '=' only keeps values that contain '=' whole; a pair
                // without '=' maps its key to an empty string.
                var parts = pair.Split(new[] { '=' }, 2);
                // A repeated key keeps its last value, so "s=1&s=2" gives s = "2"; '+' becomes a
                // space only in values.
                values[Uri.UnescapeDataString(parts[0])] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1].Replace('+', ' ')) : string.Empty;
            }

            return values;
        }
    }
}
