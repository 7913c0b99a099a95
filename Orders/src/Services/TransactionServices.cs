/*
 * Starts payment transactions through the Refit transaction client and wraps the outcomes in
 * ResultObjectData. Successful responses become Ok results. A 400 response with a body becomes a
 * Fail result that carries the raw body text, unparsed, while any other error rethrows the
 * ApiException. TransactionSetup first builds the setup request from its arguments and the shared
 * mobile secret, then sends it.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Orders.Api;
using Orders.Api.Data;
using Refit;

namespace Orders.Services
{
    public class TransactionServices : RestServiceBase<ITransactionApi>
    {
        public TransactionServices(Configuration environtment, IStorageServices storageServices) 
            : base(() => environtment.BaseUrl, storageServices.GetAuthToken) { }

        /// <summary>
        /// The text passed to Fail is the server's raw body, so callers get the JSON or plain text
        /// as sent rather than an extracted message.
        /// </summary>
        public async Task<ResultObjectData<SaveTransactionData>> CreateCardTransaction(TransactionData transaction)
        {
            try
            {
                var result = await Api.CreateCardTransaction(transaction);
                return ResultObjectData<SaveTransactionData>.Ok(result);
            }
            catch (ApiException e)
            {
                if (e.StatusCode == HttpStatusCode.BadRequest && e.HasContent)
                {
                    try
                    {
                        return ResultObjectData<SaveTransactionData>.Fail(e.Content);
                    }
                    catch (Exception ex)
                    {
                        CrashesHelper.TrackError(ex);
                    }
                }
                // Reached for statuses other than 400, for empty bodies, or when building the Fail
                // result threw; the original ApiException is rethrown.
                throw;
            }
        }

        /// <summary>
        /// Same handling as CreateCardTransaction, but against the gift-card endpoint.
        /// </summary>
        public async Task<ResultObjectData<SaveTransactionData>> CreateGiftCardTransaction(TransactionData transaction)
        {
            try
            {
                var result = await Api.CreateGiftCardTransaction(transaction);
                return ResultObjectData<SaveTransactionData>.Ok(result);
            }
            catch (ApiException e)
            {
                if (e.StatusCode == HttpStatusCode.BadRequest && e.HasContent)
                {
                    try
                    {
                        return ResultObjectData<SaveTransactionData>.Fail(e.Content);
                    }
                    catch (Exception ex)
                    {
                        CrashesHelper.TrackError(ex);
                    }
                }
                throw;
            }
        }


        public async Task<ResultObjectData<TransactionSetupResponseData>> TransactionSetup(string locationGuid, string returnUrl, DateTime? estimatedOut, Shared.OrderType orderType, string deviceId)
        {
            try
            {
                // IsTimed mirrors whether an estimated time was given: null gives IsTimed false
                // and a null EstimatedOut, while a value gives true with that time.
                var data = new TransactionSetupRequestData
                {
                    LocationGuid = locationGuid,
                    ReturnUrl = returnUrl,
                    MobileSecret = Configuration.MobileSecret,
                    IsTimed = estimatedOut.HasValue,
                    EstimatedOut = estimatedOut,
                    OrderType = orderType,
                    DeviceId = deviceId,
                };

                var result = await Api.TransactionSetup(data);
                return ResultObjectData<TransactionSetupResponseData>.Ok(result);
            }
            catch (ApiException e)
            {
                if (e.StatusCode == HttpStatusCode.BadRequest && e.HasContent)
                {
                    try
                    {
                        // As with the card calls, the unparsed 400 body becomes the failure text.
                        return ResultObjectData<TransactionSetupResponseData>.Fail(e.Content);
                    }
                    catch (Exception ex)
                    {
                        CrashesHelper.TrackError(ex);
                    }
                }
                throw;
            }
        }
    }
}
