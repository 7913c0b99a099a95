/*
 * Runs the startup sequence shown while the app loads. It picks the background images, reports
 * device and push details to the server, loads global settings, checks for app updates, and then
 * either opens the logged-in welcome page or logs out. Settings are stored in SessionServices
 * before CheckUpdates reads them. A stored token is checked with a user-overview call: a 401 gets
 * one auto-login attempt, and any other failure ends in LogoutHelper. If the settings fail to
 * load, an alert is shown and the page stays put.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Orders.Api;
using Orders.Api.Data;
using Orders.Helpers;
using Orders.Services;
using OneSignalSDK.Xamarin;
using Prism.Events;
using Prism.Navigation;
using Refit;
using Xamarin.Essentials;
using Device = Xamarin.Forms.Device;

namespace Orders.ViewModels
{
    public class FakeSplashViewModel : ViewModelBase
    {
        public FakeSplashViewModel(INavigationService navigationService,
            IEventAggregator eventAggregator) : base(navigationService, eventAggregator)
        {
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            // All three images come from the same call with the same tablet flag, so the login and
            // forgot-password pages reuse the welcome image chosen for the device idiom.
            SessionServices.WelcomeImage = ShapesHandler.GetWelcomeImage(Xamarin.Forms.Device.Idiom == Xamarin.Forms.TargetIdiom.Tablet);
            SessionServices.LoginImage = ShapesHandler.GetWelcomeImage(Xamarin.Forms.Device.Idiom == Xamarin.Forms.TargetIdiom.Tablet);
            SessionServices.ForgotPasswordImage = ShapesHandler.GetWelcomeImage(Xamarin.Forms.Device.Idiom == Xamarin.Forms.TargetIdiom.Tablet);

            // Runs synchronously and handles its own errors, so the settings request below starts
            // whether or not the device registration reached the server.
            NotifyServerMobileSettings();

            var globalSettingsResult = await ExecuteBackground(SettingsServices.GlobalSettings);
            if (globalSettingsResult.Succeeded)
            {
                SessionServices.GlobalSettings = globalSettingsResult.Result;

                // This is false only for a mandatory update, so startup stops here after the store
                // link opens.
                if (await CheckUpdates())
                {
                    if (string.IsNullOrEmpty(StorageServices.UserToken))
                    {
                        await Logout();
                    }
                    else
                    {
                        try
                        {
                            // The overview is discarded. The call only proves that the stored
                            // token is still accepted, and any failure lands in the catch blocks
                            // below.
                            _ = await AccountServices.GetUserOverview(StorageServices.UserGuid);

                            await NavigationService.NavigateAsync($"/NavigationPage/{nameof(WelcomeLoggedViewModel)}", useModalNavigation: true);
                        }
                        catch (ApiException ex)
                        {
                            if (ex.StatusCode == HttpStatusCode.Unauthorized)
                            {
                                // A rejected token (401) gets one auto-login attempt before
                                // falling back to logout. Every other failure logs out directly.
                                if (await TryAutoLogin())
                                {
                                    await NavigationService.NavigateAsync($"/NavigationPage/{nameof(WelcomeLoggedViewModel)}", useModalNavigation: true);
                                }
                                else
                                {
                                    await Logout();
                                }
                            }
                            else
                            {
                                await Logout();
                            }
                        }
                        catch (Exception e)
                        {
                            await Logout();
                        }
                    }
                }
            }
            else
            {
                await DialogServices.DisplayAlertAsync(string.Empty, "Oops, something went wrong, please close the app and restart it.  If the problem persists we might be experiencing a temporary issue.", "Ok");
            }
        }

        private async Task Logout()
        {
            await LogoutHelper.Logout(SessionServices, NavigationService, StorageServices, EventAggregator);
        }

        /// <summary>
        /// Compares the installed version with the platform's latest version from global settings.
        /// On Android the installed value is the version name; elsewhere it is the build number. A
        /// declined or accepted optional update still returns true, so startup goes on.
        /// </summary>
        private async Task<bool> CheckUpdates()
        {
            // Check for app updates
            var settings = SessionServices.GlobalSettings;
            var currentVersion = Device.RuntimePlatform == Device.Android ? VersionTracking.CurrentVersion : VersionTracking.CurrentBuild;
            var latestVersion = Device.RuntimePlatform == Device.Android ? settings.AndroidLatestVersion : settings.IOSLatestVersion;

            var appContinues = true;
            if (!string.IsNullOrEmpty(latestVersion) && CompareVersions(currentVersion, latestVersion) < 0)
            {
                // A null UpdateRequired counts as optional.
                var updateRequired = Device.RuntimePlatform == Device.Android ? settings.AndroidUpdateRequired : settings.IOSUpdateRequired;
                var upgrade = updateRequired.HasValue && updateRequired.Value;
                if (upgrade)
                {
                    await DialogServices.DisplayAlertAsync(string.Empty, "Please upgrade to the latest version of the app to continue.", "Upgrade");
                    upgrade = true;
                    appContinues = false;
                }
                else
                {
                    upgrade = await DialogServices.DisplayAlertAsync(string.Empty, "There is a new version of the app available, would you like to upgrade now?", "Yes", "No");
                }

                // If the upgrade is accepted or mandatory open the store/play updatepage.
                if (upgrade)
                {
                    await Browser.OpenAsync(Device.RuntimePlatform == Device.Android ? settings.AndroidAppUrl : settings.IOSAppUrl);
                }
            }

            return appContinues;
        }

        /// <summary>
        /// Compares dot-separated versions part by part, padding the shorter one with "0". Numeric
        /// parts compare as integers, so 1.2.10 against 1.2.9 is positive at the third part. For
        /// 1.2 against 1.2.1, the padded 0 is compared with 1, the result is negative, and an
        /// update is offered. If either part is not an integer, string.Compare decides. A null
        /// current becomes one empty part. The caller's empty check keeps latest non-null.
        /// </summary>
        private static int CompareVersions(string current, string latest)
        {
            var currentParts = (current ?? string.Empty).Split('.');
            var latestParts = latest.Split('.');
            for (var i = 0; i < Math.Max(currentParts.Length, latestParts.Length); i++)
            {
                var a = i < currentParts.Length ? currentParts[i] : "0";
                var b = i < latestParts.Length ? latestParts[i] : "0";
                var result = int.TryParse(a, out var na) && int.TryParse(b, out var nb) ? na.CompareTo(nb) : string.Compare(a, b);
                if (result != 0)
                {
                    return result;
                }
            }
            return 0;
        }

        /// <summary>
        /// Sends the device model, platform, OS version, app build, the stored user and device ids,
        /// and the OneSignal push ids to the server. RunSync blocks until the request finishes.
        /// Exceptions are only passed to CrashesHelper.
        /// </summary>
        private void NotifyServerMobileSettings()
        {
            var userId = OneSignal.Default.PushSubscriptionState.userId;
            var pushToken = OneSignal.Default.PushSubscriptionState.pushToken;

            var req = new OnboardingMobileSettingsBody()
            {
                UserGuid = StorageServices.UserGuid,
                DeviceUuid = StorageServices.DeviceId,
                DeviceModel = DeviceInfo.Model,
                DevicePlatform = DeviceInfo.Platform.ToString(),
                DeviceVersion = DeviceInfo.VersionString,
                AppVersion = VersionTracking.CurrentBuild,
                PushToken = pushToken,
                PushUserId = userId,
            };

            try
            {
                AsyncHelpers.RunSync<OnboardingMobileSettingsBody>(OnboardingServices.RegisterMobileSettings, req);
            }
            catch (Exception ex)
            {
                CrashesHelper.TrackError(ex);
            }
        }
    }
}
