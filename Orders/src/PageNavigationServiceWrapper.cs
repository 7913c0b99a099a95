/*
 * Extends Prism's page navigation so that a NumberOfPages parameter on go-back first pops that
 * many pages, without animation or modal navigation, and then does one ordinary go-back.
 * NumberOfPages 2 therefore goes back three pages in total.
 */
using Prism.Behaviors;
using Prism.Common;
using Prism.Ioc;
using Prism.Navigation;
using System.Threading.Tasks;

namespace Orders
{
    public class PageNavigationServiceWrapper : PageNavigationService
    {
        public PageNavigationServiceWrapper(IContainerExtension containerExtension, IApplicationProvider applicationProvider, IPageBehaviorFactory pageBehaviorFactory) 
               : base(containerExtension, applicationProvider, pageBehaviorFactory)
        {

        }

        public override async Task<INavigationResult> GoBackAsync(INavigationParameters parameters)
        {
            if (parameters != null)
            {
                // A missing or non-positive value skips the loop, leaving a single ordinary
                // go-back.
                if (parameters.TryGetValue<int>("NumberOfPages", out int numberOfPages))
                {
                    if (numberOfPages > 0)
                    {
                        for (var i = 0; i < numberOfPages; i++)
                        {
                            // Each pop is awaited before the next one starts; a failed pop ends
                            // the navigation with its result.
                            var result = await base.GoBackAsync(parameters, false, false);
                            if (!result.Success)
                            {
                                return result;
                            }
                        }
                    }
                }
            }

            // The final go-back also receives the parameters, still holding NumberOfPages.
            return await base.GoBackAsync(parameters);
        }

    }
}
