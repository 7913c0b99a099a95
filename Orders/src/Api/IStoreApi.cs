/*
 * Refit contract for a location's menu data: the simple and initial menus, single items with or
 * without a structure id, accepted payments, and out-of-stock items. Every call takes the
 * location's divisionUuid. It fills the locationGuid query key, except in GetPayments, where it is
 * a path segment.
 */
using Refit;
using Shared;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Orders.Api
{
    public interface IStoreApi
    {

        [Get("/menu/simple?locationGuid={divisionUuid}&orderTypeId={orderTypeId}")]
        Task<StoreMenuData> StoreMenu(
            string divisionUuid,
            int orderTypeId
        );


        /// <summary>
        /// Sends versionId, orderTypeId and itemId together; GetLinkedItem sends the same query
        /// with structureId added.
        /// </summary>
        [Get("/menu/item?locationGuid={divisionUuid}&versionId={versionId}&orderTypeId={orderTypeId}&itemId={itemId}")]
        Task<ItemData> GetItem(
            string divisionUuid,
            int versionId,
            int orderTypeId,
            int itemId
        );


        [Get("/menu/item?locationGuid={divisionUuid}&versionId={versionId}&orderTypeId={orderTypeId}&itemId={itemId}&structureId={structureId}")]
        Task<ItemData> GetLinkedItem(
            string divisionUuid,
            int versionId,
            int orderTypeId,
            int itemId,
            int structureId
        );


        /// <summary>
        /// Unlike the other methods here, both values are path segments rather than query values.
        /// </summary>
        [Get("/locations/{divisionUuid}/payments/{orderTypeId}")]
        Task<PaymentData> GetPayments(
            string divisionUuid,
            int orderTypeId
        );


        [Get("/menu/initial?locationGuid={divisionUuid}&orderTypeId={orderTypeId}")]
        Task<InitialStoreMenuData> StoreInitialMenu(string divisionUuid, int orderTypeId);


        [Get("/menu/outofstock?locationGuid={divisionUuid}")]
        Task<List<OutOfStockItemData>> OutOfStockItems(
            string divisionUuid
        );
    }
}
