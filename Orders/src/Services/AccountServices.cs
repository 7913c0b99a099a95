/*
 * Wraps the account endpoints of a Refit API for the signed-in user: profile, addresses, order
 * history, payment cards, favorites and rewards. Read calls forward straight to Api and let any
 * failure propagate. Write calls share one error pattern. They await the call and return null on
 * success. When the server answers 400 Bad Request with a body, they parse that body into a
 * ResultMessageData and return it instead of throwing. The base URL and auth token reach the base
 * class as delegates rather than fixed values.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Orders.Api;
using Orders.Api.Data;
using Shared;

namespace Orders.Services
{
    public class AccountServices : RestServiceBase<IAccountApi>
    {
        /// <summary>
        /// The token delegate binds the GetAuthToken extension on IStorageServices, which wraps the
        /// stored UserToken in a completed task. The URL lambda captures the configuration object
        /// instead of copying BaseUrl at construction.
        /// </summary>
        public AccountServices(Configuration environtment, IStorageServices storageServices) : base(() => environtment.BaseUrl, storageServices.GetAuthToken)
        { }

        /// <summary>
        /// Pass-through read: exceptions from the Refit call, including non-success status codes,
        /// reach the caller unchanged.
        /// </summary>
        public Task<OrderHistoryData> GetOrderHistory(string userGuid) => Api.GetOrderHistory(userGuid);

        public Task<AccountData> GetAccountData(string userGuid) => Api.GetAccountData(userGuid);

        public Task<List<UserAddressData>> GetAddresses(string userGuid) => Api.GetAddresses(userGuid);

        public Task<UserCreditData> GetPayments(string userGuid) => Api.GetPayments(userGuid);

        /// <summary>
        /// Null means the save succeeded, and a non-null result carries the server's 400 error
        /// body. Any other status, a 400 with no body, or a body that fails to parse rethrows the
        /// original ApiException.
        /// </summary>
        public async Task<ResultMessageData> SaveProfile(ProfileData profile)
        {
            try
            {
                await Api.SaveProfile(profile);
            }
            catch (Refit.ApiException e)
            {
                // Only a 400 that has content becomes a result; HasContent keeps an empty body
                // from being parsed.
                if (e.StatusCode == HttpStatusCode.BadRequest && e.HasContent)
                {
                    try
                    {
                        return JsonConvert.DeserializeObject<ResultMessageData>(e.Content);
                    }
                    catch (Exception ex)
                    {
                        // A parse failure is only logged, and control falls through to the rethrow
                        // below, so the caller still sees the HTTP error rather than the JSON
                        // error.
                        CrashesHelper.TrackError(ex);
                    }
                }

                // A bare throw keeps the original ApiException and its stack trace.
                throw;
            }

            // Reached only when the call completed without an exception.
            return null;
        }

        /// <summary>
        /// Same contract as SaveProfile: null on success, or the parsed 400 body.
        /// </summary>
        public async Task<ResultMessageData> DeleteAddress(string userGuid, int addressId)
        {
            try
            {
                await Api.DeleteAddress(userGuid, addressId);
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
        /// Same contract as SaveProfile, except that an error body whose Message is empty or
        /// missing is reported with the raw response text as its message.
        /// </summary>
        public async Task<ResultMessageData> ChangePassword(ChangePasswordData changePasswordData)
        {
            try
            {
                await Api.ChangePassword(changePasswordData);
            }
            catch (Refit.ApiException e)
            {
                if (e.StatusCode == HttpStatusCode.BadRequest && e.HasContent)
                {
                    try
                    {
                        var response = JsonConvert.DeserializeObject<ResultMessageData>(e.Content);
                        // Example: a 400 body of {"Message":""} returns a result whose Message is
                        // that whole JSON text. If the body parses to null, this property access
                        // throws, is logged below and ends in the rethrow.
                        if (string.IsNullOrEmpty(response.Message)) response.Message = e.Content;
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
        /// Same null-on-success contract as SaveProfile, for both new and edited addresses sent in
        /// the body.
        /// </summary>
        public async Task<ResultMessageData> SubmitAddress(UserAddressData userAddressData)
        {
            try
            {
                await Api.SubmitAddress(userAddressData);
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
        public Task<List<FavoriteItemData>> GetFavoriteItems(string userGuid) => Api.GetFavoriteItems(userGuid);

        public Task<OrderItemData> GetFavoriteItem(string userGuid, int orderItemId, int unitOfMeasureId, string locationGuid) => Api.GetFavoriteItem(userGuid, orderItemId, unitOfMeasureId, locationGuid);

        public Task<List<StoreItemData>> GetFavoriteLocation(string userGuid) => Api.GetFavoriteLocation(userGuid);

        public Task<UserOverviewData> GetUserOverview(string userGuid) => Api.GetUserOverview(userGuid);

        /// <summary>
        /// Same null-on-success contract; only a 400 with a body is turned into a result.
        /// </summary>
        public async Task<ResultMessageData> RemoveCard(string userGuid, int discountCardId)
        {
            try
            {
                await Api.RemoveCard(userGuid, discountCardId);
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

        public Task<List<CardData>> GetCards(string userGuid) => Api.GetCards(userGuid);

        /// <summary>
        /// Returns a ResultObjectData wrapper instead of null. It gives Ok with the activated card
        /// on success, and Fail with the server's message on a 400 or 422 that has a body.
        /// </summary>
        public async Task<ResultObjectData<CardData>> ActivateCard(SaveBuddyCardData card)
        {
            try
            {
                var result = await Api.ActivateCard(card);

                return ResultObjectData<CardData>.Ok(result);
            }
            catch (Refit.ApiException e)
            {
                // Both 400 and 422, the latter cast from its numeric code, expect an ErrorBaseData
                // body with a nested Error.Message.
                if (e.StatusCode == HttpStatusCode.BadRequest || e.StatusCode == (HttpStatusCode)422)
                {
                    if (e.HasContent)
                    {
                        try
                        {
                            var errorResult = JsonConvert.DeserializeObject<ErrorBaseData>(e.Content);
                            // If Error is absent, this property access throws, is logged below and
                            // ends in the rethrow.
                            return ResultObjectData<CardData>.Fail(errorResult.Error.Message);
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

        /// <summary>
        /// Same null-on-success contract; the store is identified by its location GUID.
        /// </summary>
        public async Task<ResultMessageData> RemoveFavoriteStore(string userGuid, string locationGuid)
        {
            try
            {
                await Api.RemoveFavoriteStore(userGuid, locationGuid);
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
        /// Same null-on-success contract, keyed by the numeric address id.
        /// </summary>
        public async Task<ResultMessageData> RemoveFavoriteAddress(string userGuid, int addressId)
        {
            try
            {
                await Api.RemoveFavoriteAddress(userGuid, addressId);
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
        /// Same null-on-success contract; only the user GUID is sent.
        /// </summary>
        public async Task<ResultMessageData> DeleteSavedCreditCard(string userGuid)
        {
            try
            {
                await Api.DeleteSavedCreditCard(userGuid);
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
        /// Same null-on-success contract; a 400 with a body comes back as a message instead of an
        /// exception.
        /// </summary>
        public async Task<ResultMessageData> DeleteProfile(string userGuid)
        {
            try
            {
                await Api.DeleteProfile(userGuid);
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
        /// Pass-through read; errors propagate to the caller.
        /// </summary>
        public Task<List<RewardData>> GetRewards(string userGuid) => Api.GetRewards(userGuid);

    }
}
