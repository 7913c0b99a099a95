/*
 * Wraps the order endpoints of the Refit API and turns some HTTP error responses into return
 * values instead of exceptions. Each call goes through the inherited Api property, so the base URL
 * is re-read from the configuration and the auth token comes from storage services. When an
 * ApiException has a handled status and a body, the body is parsed with Json.NET and returned. If
 * parsing fails, the error is tracked and the original exception is rethrown, as it is for all
 * other statuses.
 */
using System;
using System.ComponentModel.Design;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Orders.Api;
using Orders.Api.Data;
using Shared;


namespace Orders.Services
{
    public class OrderServices : RestServiceBase<IOrderApi>
    {
        public OrderServices(Configuration environtment, IStorageServices storageServices) 
            : base(() => environtment.BaseUrl, storageServices.GetAuthToken) {}

        /// <summary>
        /// Returns null when the rating is accepted and a parsed ResultMessageData only for a 400
        /// response with a body, so callers must treat null as success.
        /// </summary>
        public async Task<ResultMessageData> RateApp(RatingData ratingData)
        {
            try
            {
                await Api.RateApp(ratingData);
            }
            catch (Refit.ApiException e)
            {
                if (e.StatusCode == HttpStatusCode.BadRequest && e.HasContent)
                {
                    try
                    {
                        var response = JsonConvert.DeserializeObject<ResultMessageData>(e.Content);
                        return response;
                    }
                    catch (Exception ex)
                    {
                        CrashesHelper.TrackError(ex);
                    }
                }
                // A bare throw rethrows the original ApiException with its stack trace; it is
                // reached for non-400 statuses, empty bodies, or bodies that failed to parse.
                throw;
            }

            return null;
        }

        /// <summary>
        /// Same contract as RateApp: null on success, a parsed message for a 400 with a body, and
        /// otherwise the ApiException propagates.
        /// </summary>
        public async Task<ResultMessageData> RateFood(RatingData ratingData)
        {
            try
            {
                await Api.RateFood(ratingData);
            }
            catch (Refit.ApiException e)
            {
                if (e.StatusCode == HttpStatusCode.BadRequest && e.HasContent)
                {
                    try
                    {
                        var response = JsonConvert.DeserializeObject<ResultMessageData>(e.Content);
                        return response;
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
        /// Has no error handling, so any ApiException reaches the caller.
        /// </summary>
        public Task<OrderStatusData> OrderStatus(string orderGuid) => Api.OrderStatus(orderGuid);

        public async Task<ResultObjectData<OrderData>> GetHistoricalOrder(string divisionGuid, string orderGuid)
        {
            try
            {
                var result = await Api.GetHistoricalOrder(divisionGuid, orderGuid);
                return ResultObjectData<OrderData>.Ok(result);
            }
            catch (Refit.ApiException e)
            {
                // Bodies of both 400 and 422 responses are read as ErrorBaseData and only the
                // nested message is kept; if Error is missing, the resulting exception is caught
                // below and the ApiException is rethrown.
                if (e.StatusCode == HttpStatusCode.BadRequest || e.StatusCode == (HttpStatusCode) 422)
                {
                    if (e.HasContent)
                    {
                        try
                        {
                            var error = JsonConvert.DeserializeObject<ErrorBaseData>(e.Content);
                            return ResultObjectData<OrderData>.Fail(error.Error.Message);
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

        public async Task<ResultObjectData<OrderStatusData>> PlaceOrder(OrderData order)
        {
            try
            {
                var result = await Api.PlaceOrder(order);
                return ResultObjectData<OrderStatusData>.Ok(result);
            }
            catch (Refit.ApiException e)
            {
                // For 400, 422 and 500 responses the body is parsed as OrderStatusData and
                // returned through Ok, so the caller tells a rejection apart by reading the status
                // data rather than by a failed result.
                if (e.StatusCode == HttpStatusCode.BadRequest || e.StatusCode == (HttpStatusCode) 422 ||
                    e.StatusCode == HttpStatusCode.InternalServerError)
                {
                    if (e.HasContent)
                    {
                        try
                        {
                            var error = JsonConvert.DeserializeObject<OrderStatusData>(e.Content);
                            return ResultObjectData<OrderStatusData>.Ok(error);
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
    }
}
