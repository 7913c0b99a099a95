/*
 * Stored user and order data: identity, the chosen order type, schedule and store, personal and
 * delivery details, and the cart. DeviceId is the only read-only member. SetStore sets a store and
 * an order type in one call, while LatestStore and OrderType also have their own setters.
 */
using Orders.Api.Data;
using Orders.ViewModels;
using Shared;
using System;

namespace Orders.Services
{
    public interface IStorageServices
    {
        UserData UserData { get; set; }

        string UserToken { get; set; }

        string UserGuid { get; set; }

        int UserId { get; set; }
        
        int CountPlacedOrders { get; set; }

        string DeviceId { get; }

        OrderType OrderType { get; set; }

        /// <summary>
        /// This is nullable, so an order can have no schedule time set.
        /// </summary>
        DateTime? OrderScheduleTime { get; set; }

        string OrderScheduleTimeRange { get; set; }

        StoreItemData LatestStore { get; set; }

        PersonalInformationData PersonalInformation { get; set; }

        AdditionalInformationData AdditionalInformation { get; set; }

        DeliveryAddress DeliveryAddress { get; set; }

        CartData Cart { get; set; }


        void ClearCartItems();

        void ClearCart();


        void Clear();


        void SetStore(StoreItemData store, OrderType orderType);
    }
}
