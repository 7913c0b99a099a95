/*
 * Declares the account endpoints as a Refit interface, so a generated client turns each call into
 * an HTTP request whose route placeholders are filled from the same-named parameters and whose
 * response is deserialized into the declared return type. Most reads are keyed by a user GUID in
 * the path. Four removals carry their keys in the query string, while two deletions put the user
 * GUID in the path.
 */
using Orders.Api.Data;
using Shared;
using System.Collections.Generic;
using System.Threading.Tasks;
using Refit;
using Orders.Api.Client;

namespace Orders.Api
{
    [ProfileHeader]
    public interface IAccountApi
    {
        [Get("/account/order-history/{userGuid}")]
        Task<OrderHistoryData> GetOrderHistory(string userGuid);

        [Get("/account/account-overview/{userGuid}")]
        Task<AccountData> GetAccountData(string userGuid);

        [Get("/account/addresses/{userGuid}")]
        Task<List<UserAddressData>> GetAddresses(string userGuid);

        [Get("/account/payments/{userGuid}")]
        Task<UserCreditData> GetPayments(string userGuid);

        [Put("/account/profile")]
        Task<ResultMessageData> SaveProfile(ProfileData profile);

        /// <summary>
        /// Both arguments fill query placeholders, e.g. userGuid abc and addressId 5 yield
        /// /account/address?userGuid=abc&amp;addressId=5.
        /// </summary>
        [Delete("/account/address?userGuid={userGuid}&addressId={addressId}")]
        Task<ResultMessageData> DeleteAddress(string userGuid, int addressId);

        [Post("/account/change-password")]
        Task<ResultMessageData> ChangePassword(ChangePasswordData changePasswordData);

        [Post("/account/address")]
        Task<ResultMessageData> SubmitAddress(UserAddressData userAddressData);

        [Get("/account/favorite-items/{userGuid}")]
        Task<List<FavoriteItemData>> GetFavoriteItems(string userGuid);

        /// <summary>
        /// Builds a four-segment path from the user, item, unit-of-measure and location values.
        /// Refit binds them by name, so their order in the signature does not affect the URL.
        /// </summary>
        [Get("/account/favorite-item/{userGuid}/{orderItemId}/{unitOfMeasureId}/{locationGuid}")]
        Task<OrderItemData> GetFavoriteItem(string userGuid, int orderItemId, int unitOfMeasureId, string locationGuid);

        [Get("/account/favorite-store/{userGuid}")]
        Task<List<StoreItemData>> GetFavoriteLocation(string userGuid);

        [Get("/account/user-overview/{userGuid}")]
        Task<UserOverviewData> GetUserOverview(string userGuid);

        [Delete("/account/card?userGuid={userGuid}&discountCardId={discountCardId}")]
        Task<ResultMessageData> RemoveCard(string userGuid, int discountCardId);

        [Get("/account/cards/{userGuid}")]
        Task<List<CardData>> GetCards(string userGuid);

        /// <summary>
        /// Unlike the other card routes, this route ends with a slash, and the call returns the
        /// resulting CardData rather than a result message.
        /// </summary>
        [Post("/account/card/")]
        Task<CardData> ActivateCard(SaveBuddyCardData card);

        /// <summary>
        /// The store is named by its location GUID string, whereas the address and card removals
        /// take integer IDs.
        /// </summary>
        [Delete("/account/store?userGuid={userGuid}&locationGuid={locationGuid}")]
        Task<ResultMessageData> RemoveFavoriteStore(string userGuid, string locationGuid);

        [Delete("/account/favorite-address?userGuid={userGuid}&addressId={addressId}")]
        Task<ResultMessageData> RemoveFavoriteAddress(string userGuid, int addressId);

        /// <summary>
        /// Only the user GUID is sent, so the route names no particular card.
        /// </summary>
        [Delete("/account/credit-card/{userGuid}")]
        Task<ResultMessageData> DeleteSavedCreditCard(string userGuid);

        [Delete("/account/profile/{userGuid}")]
        Task<ResultMessageData> DeleteProfile(string userGuid);

        [Get("/account/rewards/{userGuid}")]
        Task<List<RewardData>> GetRewards(string userGuid);
    }
}
