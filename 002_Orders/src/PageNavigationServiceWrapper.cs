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

        /// <summary>
        /// A positive "NumberOfPages" parameter first pops that many pages without animation, then
        /// does one more normal back navigation.
        /// </summary>
        public override Task<INavigationResult> GoBackAsync(INavigationParameters parameters)
        {
            if (parameters != null)
            {
                if (parameters.TryGetValue<int>("NumberOfPages", out int numberOfPages))
                {
                    if (numberOfPages > 0)
                    {
                        for (var i = 0; i < numberOfPages; i++)
                        {
                            // These calls are not awaited, so the pops start without waiting for
                            // the previous one to finish.
                            var result = base.GoBackAsync(parameters, false, false);
                        }
                    }
                }
            }

            return base.GoBackAsync(parameters);
        }

    }
}
