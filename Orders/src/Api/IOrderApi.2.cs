/*
 * Refit contract for rating the app and the food, and for placing, tracking and reloading orders.
 */
using Orders.Api.Data;
using Refit;
using Shared;
using System.Threading.Tasks;

namespace Orders.Api
{
    public interface IOrderApi
    {
        [Post("/order/experience/rating")]
        Task<ResultMessageData> RateApp(RatingData ratingData);


        [Post("/order/satisfaction/rating")]
        Task<ResultMessageData> RateFood(RatingData ratingData);


        /// <summary>
        /// This is the only method in this interface that declares the bearer header.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Get("/order/history?locationGuid={divisionGuid}&orderGuid={orderGuid}")]
        Task<OrderData> GetHistoricalOrder(
            string divisionGuid,
            string orderGuid
        );


        [Get("/status/order?orderGuid={orderGuid}")]
        Task<OrderStatusData> OrderStatus(
            string orderGuid
        );


        /// <summary>
        /// PlaceOrder replies with the same OrderStatusData type that OrderStatus returns.
        /// </summary>
        [Post("/order/")]
        Task<OrderStatusData> PlaceOrder(OrderData order);
    }
}
