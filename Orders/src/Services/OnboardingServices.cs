/*
 * Handles sign-in, registration, password reset and device settings through a Refit API. No auth
 * token is sent, since the base class gets only a URL. Login returns a ResultObjectData. Register
 * and ForgotPassword return null on success or a ResultMessageData built from the error body.
 * Other statuses and unreadable bodies rethrow the original ApiException.
 */
using Newtonsoft.Json;
using Orders.Api;
using Orders.Api.Data;
using Shared;
using System;
using System.Net;
using System.Threading.Tasks;

namespace Orders.Services
{
    public class OnboardingServices : RestServiceBase<IOnboardingApi>
    {
        public OnboardingServices(Configuration environtment) : base(environtment.BaseUrl)
        { }

        /// <summary>
        /// Returns Ok with the login data, or Fail with a message: the raw 400 body text, or a
        /// fixed wrong-credentials text for 401. A 400 without a body, or any other status,
        /// rethrows.
        /// </summary>
        public async Task<ResultObjectData<LoginData>> Login(string username, string password)
        {
            try
            {
                var body = new OnboardingLoginBody { Username = username, Password = password };
                var result = await Api.Login(body);

                return ResultObjectData<LoginData>.Ok(result);
            }
            catch (Refit.ApiException e)
            {
                if (e.StatusCode == HttpStatusCode.BadRequest && e.HasContent)
                {
                    try
                    {
                        // The body is passed through unparsed, so the caller receives whatever
                        // text the server sent, JSON included.
                        return ResultObjectData<LoginData>.Fail(e.Content);
                    }
                    catch (Exception ex)
                    {
                        CrashesHelper.TrackError(ex);
                    }
                }

                // Checked after the 400 branch. A 400 without content falls through to here, fails
                // this test and rethrows.
                if(e.StatusCode == HttpStatusCode.Unauthorized)
                {
                    return ResultObjectData<LoginData>.Fail("The username or password you entered is incorrect.");
                }

                throw;
            }
        }

        /// <summary>
        /// Null means registered. On a 400 or 422 with an ErrorBaseData body, the nested
        /// Error.Message is copied into a new ResultMessageData.
        /// </summary>
        public async Task<ResultMessageData> Register(RegisterData registerData)
        {
            try
            {
                await Api.Register(registerData);
            }
            catch (Refit.ApiException e)
            {
                if (e.StatusCode == HttpStatusCode.BadRequest || e.StatusCode == (HttpStatusCode)422)
                {
                    if (e.HasContent)
                    {
                        try
                        {
                            var result = JsonConvert.DeserializeObject<ErrorBaseData>(e.Content);

                            // If the body has no Error object, this access throws, is logged below
                            // and ends in the rethrow.
                            return new ResultMessageData
                            {
                                Message = result.Error.Message
                            };
                        }
                        catch (Exception ex)
                        {
                            CrashesHelper.TrackError(ex);
                        }
                    }
                }


                throw;
            }

            return null;
        }

        /// <summary>
        /// Same null-on-success contract as Register, but it parses a 400 body directly as
        /// ResultMessageData and does not handle 422.
        /// </summary>
        public async Task<ResultMessageData> ForgotPassword(string email)
        {
            try
            {
                await Api.ForgotPassword(email);
            }
            catch (Refit.ApiException e)
            {
                if (e.StatusCode == HttpStatusCode.BadRequest && e.HasContent)
                {
                    try
                    {
                        return JsonConvert.DeserializeObject<ResultMessageData>(e.Content);
                    }
                    catch (Exception ex)
                    {
                        CrashesHelper.TrackError(ex);
                    }
                }

                throw;
            }

            return null;
        }

        /// <summary>
        /// No error mapping here: every failure, including 400, propagates to the caller.
        /// </summary>
        public async Task RegisterMobileSettings(OnboardingMobileSettingsBody data)
        {
            await Api.MobileSettings(data);
        }
    }

}
