/*
 * Declares Refit endpoints for sign-in, registration, password reset and posting device and push
 * details. The file also holds the two plain property classes that the login and mobile-settings
 * calls take.
 */
using System.Threading.Tasks;
using Orders.Api.Data;
using Refit;

namespace Orders.Api
{
    public class OnboardingLoginBody
    {
        public string Username { get; set; }

        public string Password { get; set; }
    }  

    /// <summary>
    /// Carries the user GUID together with device, app and push identifiers. Every member is a
    /// string settable without checks.
    /// </summary>
    public class OnboardingMobileSettingsBody
    {
        public string UserGuid { get; set; }

        public string PushToken { get; set; }

        public string DeviceModel { get; set; }

        public string DeviceUuid { get; set; }

        public string DeviceVersion { get; set; }

        public string DevicePlatform { get; set; }

        public string AppVersion { get; set; }

        public string PushUserId { get; set; }
    }

    public interface IOnboardingApi
    {
        [Post("/onboarding/login")]
        Task<LoginData> Login(OnboardingLoginBody body);

        [Post("/onboarding/register")]
        Task<ResultMessageData> Register(RegisterData registerData);

        /// <summary>
        /// The email fills only the query string, so no parameter supplies a body for this POST.
        /// </summary>
        [Post("/onboarding/forgot-password?email={email}")]
        Task<ResultMessageData> ForgotPassword(string email);

        [Post("/onboarding/mobile-settings")]
        Task<ResultMessageData> MobileSettings(OnboardingMobileSettingsBody body);
    }
}
