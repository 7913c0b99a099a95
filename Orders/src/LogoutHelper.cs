/*
 * Logs the user out in a fixed order: raises a configuration update event, clears session and
 * storage, dismisses any open popups, then resets navigation to the welcome page. Any exception is
 * reported and gives false instead of true.
 */
using Orders.Services;
using Orders.Services.Events;
using Prism.Events;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using System.Threading.Tasks;

namespace Orders
{
    public static class LogoutHelper
    {
        public static async Task<bool> Logout(ISessionServices sessionServices, INavigationService navigationService, IStorageServices storageServices,
                                              IEventAggregator eventAggregator)
        {
            try
            {
                // A null aggregator skips the event, and the rest of the logout still runs.
                eventAggregator?.GetEvent<UpdateUserConfigurationEvent>().Publish();

                sessionServices.Clear();
                storageServices.Clear();

                if (PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    await PopupNavigation.Instance.PopAllAsync(true);
                }

                // The leading slash makes this an absolute navigation, which replaces the whole
                // navigation stack.
                await navigationService.NavigateAsync("/NavigationPage/WelcomeViewModel");
            }
            catch (System.Exception ex)
            {
                CrashesHelper.TrackError(ex);
                return false;
            }

            return true;
        }
    }
}
