/*
 * Fetches deals and checks discount-card balances through a Refit API, authenticating with the
 * stored token. GetDeals passes straight through. GetDeal and BuddyCardBalance wrap results in
 * ResultObjectData, so expected server rejections come back as Fail with the server's message
 * rather than as an exception. Anything else, including an error body that cannot be parsed,
 * rethrows the original ApiException after logging the parse failure.
 */
using Orders.Api;
using Orders.Api.Data;
using Shared;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Orders.Services
{

    public class DiscountServices : RestServiceBase<IDiscountApi>
    {
        public DiscountServices(Configuration environtment, IStorageServices storageServices) : base(() => environtment.BaseUrl, storageServices.GetAuthToken)
        {
        }

        public Task<List<DiscountData>> GetDeals(string divisionGuid, int orderTypeId) => Api.GetDeals(divisionGuid, orderTypeId);

        /// <summary>
        /// A 400 or 422 whose body parses as ErrorBaseData yields Fail(Error.Message). A 400 or 422
        /// with no body still rethrows.
        /// </summary>
        public async Task<ResultObjectData<DiscountData>> GetDeal(string divisionGuid, int orderTypeId, string code)
        {
            try
            {
                var result = await Api.GetDeal(divisionGuid, orderTypeId, code);

                return ResultObjectData<DiscountData>.Ok(result);
            }
            catch (Refit.ApiException e)
            {
                if (e.StatusCode == HttpStatusCode.BadRequest || e.StatusCode == (HttpStatusCode)422)
                {
                    if (e.HasContent)
                    {
                        try
                        {
                            var errorResult = JsonConvert.DeserializeObject<ErrorBaseData>(e.Content);
                            return ResultObjectData<DiscountData>.Fail(errorResult.Error.Message);
                        }
                        catch (Exception ex)
                        {
                            CrashesHelper.TrackError(ex);
                        }
                    }
                }

                throw;
            }
        }

        public async Task<ResultObjectData<CardData>> BuddyCardBalance(SaveBuddyCardData card)
        {
            try
            {
                var result = await Api.BuddyCardBalance(card);

                return ResultObjectData<CardData>.Ok(result);
            }
            catch (Refit.ApiException e)
            {
                // Unlike GetDeal, this treats 500 Internal Server Error as a reportable rejection
                // in place of 422, so a server-side balance failure that has a body also becomes
                // Fail.
                if (e.StatusCode == HttpStatusCode.BadRequest || e.StatusCode == HttpStatusCode.InternalServerError)
                {
                    if (e.HasContent)
                    {
                        try
                        {
                            var errorResult = JsonConvert.DeserializeObject<ErrorBaseData>(e.Content);

                            return ResultObjectData<CardData>.Fail(errorResult.Error.Message);
                        }
                        catch (Exception ex)
                        {
                            // Logged only: execution continues to the rethrow, so a malformed
                            // error body still surfaces as the HTTP failure.
                            CrashesHelper.TrackError(ex);
                        }
                    }
                }

                throw;
            }
        }
    }

}
