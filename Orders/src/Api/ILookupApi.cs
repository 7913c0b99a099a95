/*
 * Declares Refit lookup endpoints for the store list, one store or its status by location GUID, an
 * address resolved from query data, stores for a street block ID, and a location for a ZIP code.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Refit;
using Shared;
using Xamarin.Essentials;

namespace Orders.Api
{
    public interface ILookupApi
    {
        [Get("/lookup/stores")]
        Task<StoresData> Stores();

        [Get("/lookup/store-status/{locationGuid}")]
        Task<StoreStatusData> StoreStatus(string locationGuid);

        [Post("/lookup/address")]
        Task<AddressData> Address(AddressQueryData address);

        [Get("/lookup/stores-by-address/{streetBlockId}")]
        Task<List<StoreAddressData>> StoresByAddress(int streetBlockId);

        /// <summary>
        /// The result type is Xamarin.Essentials' Location, which is why that namespace is
        /// imported.
        /// </summary>
        [Get("/lookup/zipcode-location/{zipcode}")]
        Task<Location> ZipcodeLocation(string zipcode);

        [Get("/lookup/store/{locationGuid}")]
        Task<StoreData> Store(string locationGuid);
    }
}
