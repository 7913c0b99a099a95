/*
 * Exposes the store and address lookups of a Refit API. Each one forwards directly with no error
 * handling, so failures reach the caller as exceptions. The stored auth token is supplied to the
 * base class through a delegate.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Orders.Api;
using Shared;
using Xamarin.Essentials;

namespace Orders.Services
{
    public class LookupServices : RestServiceBase<ILookupApi>
    {
        public LookupServices(Configuration environtment, IStorageServices storageServices) : base(() => environtment.BaseUrl, storageServices.GetAuthToken)
        { }

        public Task<StoresData> Stores() => Api.Stores();

        public Task<StoreStatusData> StoreStatus(string locationGuid)
            => Api.StoreStatus(locationGuid);

        /// <summary>
        /// Packs the two street parts into an AddressQueryData so the API receives them as one
        /// query object.
        /// </summary>
        public Task<AddressData> Address(string streetNumber, string streetName)
        {
            var query = new AddressQueryData
            {
                StreetNumber = streetNumber,
                StreetName = streetName,
            };

            return Api.Address(query);
        }

        /// <summary>
        /// Takes the block id obtained from an address lookup and returns the stores serving it.
        /// </summary>
        public Task<List<StoreAddressData>> StoresByAddress(int streetBlockId)
            => Api.StoresByAddress(streetBlockId);


        public Task<Location> ZipcodeLocation(string zipcode)
            => Api.ZipcodeLocation(zipcode);

        public Task<StoreData> Store(string locationGuid)
            => Api.Store(locationGuid);

    }
}
