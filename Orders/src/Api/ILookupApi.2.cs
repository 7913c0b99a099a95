/*
 * Refit contract for reference lookups: the store list, one store's status or details, address
 * resolution, stores under the delivery route for a street block, and a location for a zip code.
 */
using Refit;
using Shared;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Orders.Api
{
    public interface ILookupApi
    {

        [Get("/lookup/stores")]
        Task<StoresData> Stores();


        [Get("/lookup/stores/status?locationGuid={locationGuid}")]
        Task<StoreStatusData> StoreStatus(
            string locationGuid
        );


        [Post("/lookup/address")]
        Task<AddressData> Address(
            [Body] AddressQueryData address
        );


        [Get("/lookup/delivery/stores?streetBlockId={streetBlockId}")]
        Task<List<StoreAddressData>> StoresByAddress(
            int streetBlockId
        );


        /// <summary>
        /// Here zipcode is a path segment, unlike the query-string values used by the other
        /// methods.
        /// </summary>
        [Get("/lookup/zipcode/{zipcode}")]
        Task<Location> ZipcodeLocation(
            string zipcode
        );


        [Get("/lookup/location?locationGuid={locationGuid}")]
        Task<StoreData> Store(
            string locationGuid
        );
    }
}
