/*
 * Resolves every page registered in the app's Unity container against typeof(object). It gathers
 * every failure into one list, so a single run reports each page that threw while loading or came
 * out wrong.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Orders.Host;
using Prism;
using Prism.Ioc;
using Unity;
using Xamarin.Forms;
using Xunit;

namespace Orders.Tests
{
    public class PagesTests
    {
        [Fact]
        public void EveryRegisteredPageLoadsOnTheHost()
        {
            using var app = new AppSession();
            var container = ((PrismApplicationBase)Application.Current).Container;
            // The filter keeps the registrations made against typeof(object), each one under its
            // own name.
            var pages = container.Resolve<IUnityContainer>().Registrations
                .Where(r => r.RegisteredType == typeof(object))
                .ToList();

            // A minimum count stops the test from passing when the filter matches almost nothing.
            Assert.True(pages.Count > 30);
            var failed = new List<string>();
            foreach (var registration in pages)
            {
                // Building the page loads its XAML: a missing type or static resource throws here.
                try
                {
                    var page = HeadlessPlatform.Invoke(() => (Page)container.Resolve(typeof(object), registration.Name));
                    // A page fails when it resolves to a different type than its registration maps
                    // to, or when it is a ContentPage with no Content.
                    if (page.GetType() != registration.MappedToType || page is ContentPage content && content.Content == null)
                        failed.Add(registration.Name + ": no content");
                }
                catch (Exception e)
                {
                    // GetBaseException gives the innermost error, such as a XAML or resource
                    // failure wrapped by the resolve call.
                    failed.Add(registration.Name + ": " + e.GetBaseException().Message);
                }
            }

            Assert.True(failed.Count == 0, string.Join("\n", failed));
        }
    }
}
