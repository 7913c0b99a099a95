/*
 * Sends the contact-us form through a Refit API. It returns null on success, or the parsed
 * ResultMessageData from a 400 response with a body. Other failures rethrow the original
 * ApiException.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Orders.Api;
using Orders.Api.Data;

namespace Orders.Services
{
    public class ContactServices : RestServiceBase<IContactApi>
    {
        /// <summary>
        /// Uses the base constructor that takes only a URL string, so no auth token delegate is
        /// supplied and BaseUrl is read once here.
        /// </summary>
        public ContactServices(Configuration environtment) : base(environtment.BaseUrl)
        { }

        public async Task<ResultMessageData> ContactUs(ContactUsData contactUsData)
        {
            try
            {
                await Api.ContactUs(contactUsData);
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
    }

}
