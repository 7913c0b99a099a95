/*
 * Refit contract for getting a user in: login, registration, password reset and posting mobile
 * settings. None of these calls declares the bearer header used elsewhere.
 */
using Orders.Api.Data;
using Refit;
using System.Threading.Tasks;

namespace Orders.Api
{
    public interface IOnboardingApi
    {
        [Post("/Login")]
        Task<LoginData> Login(
            [Body] OnboardingLoginBody body
        );


        [Post("/user/register")]
        Task<ResultMessageData> Register(RegisterData registerData);


        /// <summary>
        /// The email goes in the query string of a POST rather than in a body, and Refit
        /// URL-escapes it there.
        /// </summary>
        [Post("/user/forgotpassword?email={email}")]
        Task<ResultMessageData> ForgotPassword(string email);


        [Post("/user/mobilesettings")]
        Task<ResultMessageData> MobileSettings(
            [Body] OnboardingMobileSettingsBody body
        );
    }
}
