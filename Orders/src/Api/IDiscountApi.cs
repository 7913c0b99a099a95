/*
 * Declares Refit discount endpoints that list deals for a division and order type, fetch one deal
 * by code, and query a card's balance from card data.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Refit;
using Shared;

namespace Orders.Api
{
    public interface IDiscountApi
    {
        [Get("/discount/all/{divisionGuid}/{orderTypeId}")]
        Task<List<DiscountData>> GetDeals(string divisionGuid, int orderTypeId);

        [Get("/discount/{divisionGuid}/{orderTypeId}/{code}")]
        Task<DiscountData> GetDeal(string divisionGuid, int orderTypeId, string code); 

        [Post("/discount/buddy-card-balance")]
        Task<CardData> BuddyCardBalance(SaveBuddyCardData card);
    }
}
