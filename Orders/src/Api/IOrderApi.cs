/*
 * Declares Refit order endpoints for the two rating calls, which sit under the account route, a
 * past order fetched by division and order GUID, an order's status, and placing an order.
 */
using Orders.Api.Data;
using Shared;
using System.Threading.Tasks;
using Refit;

namespace Orders.Api
{
    public interface IOrderApi
    {
        [Post("/account/rate-the-app")]
        Task<ResultMessageData> RateApp(RatingData ratingData);

        [Post("/account/rate-the-food")]
        Task<ResultMessageData> RateFood(RatingData ratingData);

        [Get("/order/history/{divisionGuid}/{orderGuid}")]
        Task<OrderData> GetHistoricalOrder(string divisionGuid, string orderGuid);

        [Get("/order/status/{orderGuid}")]
        Task<OrderStatusData> OrderStatus(string orderGuid);

        /// <summary>
        /// Placing an order yields the same OrderStatusData type that the status call returns.
        /// </summary>
        [Post("/order")]
        Task<OrderStatusData> PlaceOrder(OrderData order);
    }
}
