/*
 * Refit contract for looking up deals for a location and order type, and for checking a card's
 * balance.
 */
using Refit;
using Shared;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Orders.Api
{
    public interface IDiscountApi
    {

        /// <summary>
        /// The divisionGuid parameter fills the locationGuid query key; Refit matches the
        /// placeholder to the parameter name, not to the key.
        /// </summary>
        [Get("/discounts?locationGuid={divisionGuid}&orderTypeId={orderTypeId}")]
        Task<List<DiscountData>> GetDeals(
            string divisionGuid,
            int orderTypeId
        );


        [Get("/discount?locationGuid={divisionGuid}&orderTypeId={orderTypeId}&code={code}")]
        Task<DiscountData> GetDeal(
            string divisionGuid,
            int orderTypeId,
            string code
        );


        [Post("/user/cards/balance")]
        Task<CardData> BuddyCardBalance(
            SaveBuddyCardData card
        );
    }
}
