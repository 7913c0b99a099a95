/*
 * Thin pass-throughs to the store endpoints of the Refit client, each keyed by a division
 * identifier and most also by an order type. Because every call reads the inherited Api property,
 * a changed base URL rebuilds the client before the request, and the auth token comes from storage
 * services. No exception handling is done here, so any ApiException or network error reaches the
 * caller unchanged.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Orders.Api;
using Refit;
using Shared;

namespace Orders.Services
{
    public class StoreServices : RestServiceBase<IStoreApi>
    {
        public StoreServices(Configuration environtment, IStorageServices storageServices) 
            : base(() => environtment.BaseUrl, storageServices.GetAuthToken) { }

        public Task<StoreMenuData> StoreMenu(string divisionUuid, int orderTypeId)
        {
            return Api.StoreMenu(divisionUuid, orderTypeId);
        }

        public Task<ItemData> GetItem(string divisionUuid, int versionId, int orderTypeId, int itemId)
        {
            return Api.GetItem(divisionUuid, versionId, orderTypeId, itemId);
        }

        public Task<ItemData> GetLinkedItem(string divisionUuid, int versionId, int orderTypeId, int itemId, int structureId)
        {
            return Api.GetLinkedItem(divisionUuid, versionId, orderTypeId, itemId, structureId);
        }

        public Task<PaymentData> GetPayments(string divisionUuid, int orderTypeId)
        {
            return Api.GetPayments(divisionUuid, orderTypeId);
        }

        public Task<InitialStoreMenuData> StoreInitialMenu(string divisionUuid, int orderTypeId)
        {
            return Api.StoreInitialMenu(divisionUuid, orderTypeId);
        }

        /// <summary>
        /// Keyed only by division, with no order type.
        /// </summary>
        public Task<List<OutOfStockItemData>> OutOfStockItems(string divisionUuid)
        {
            return Api.OutOfStockItems(divisionUuid);
        }
    }
}
