/*
 * Declares the Refit contract for the signed-in user's account calls: order history, profile,
 * addresses, saved payments, favourites, discount cards and rewards. Refit generates the client
 * from these attributes, so each method is one HTTP request. Its placeholders are filled from the
 * parameters of the same name, and its reply is read into the return type. Most calls identify the
 * user only by the userGuid query value. SaveProfile, ChangePassword, SubmitAddress and
 * ActivateCard send an object instead.
 */
using Orders.Api.Data;
using Refit;
using Shared;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Orders.Api
{

    /// <summary>
    /// Because it sits on the interface, this header is sent with every method below, not just one.
    /// </summary>
    [Headers("Authorization: Bearer")]
    public interface IAccountApi
    {

        /// <summary>
        /// With Refit's default settings, a non-success status makes the awaited task throw
        /// ApiException instead of returning data.
        /// </summary>
        [Get("/user/orders?userGuid={userGuid}")]
        Task<OrderHistoryData> GetOrderHistory(string userGuid);


        [Get("/user/account?userGuid={userGuid}")]
        Task<AccountData> GetAccountData(string userGuid);


        [Get("/user/addresses?userGuid={userGuid}")]
        Task<List<UserAddressData>> GetAddresses(string userGuid);


        [Get("/user/payments?userGuid={userGuid}")]
        Task<UserCreditData> GetPayments(string userGuid);


        /// <summary>
        /// [Body] sends the profile object as the request content rather than as query values.
        /// </summary>
        [Put("/user/profile")]
        Task<ResultMessageData> SaveProfile(
            [Body] ProfileData profile
        );


        /// <summary>
        /// Both values go into the query string; the route and parameters match
        /// RemoveFavoriteAddress exactly.
        /// </summary>
        [Delete("/user/address?userGuid={userGuid}&addressId={addressId}")]
        Task<ResultMessageData> DeleteAddress(
            string userGuid,
            int addressId
        );


        [Put("/user/password")]
        Task<ResultMessageData> ChangePassword(
            ChangePasswordData changePasswordData
        );


        [Put("/user/address")]
        Task<ResultMessageData> SubmitAddress(
            UserAddressData userAddressData
        );


        [Get("/user/items?userGuid={userGuid}")]
        Task<List<FavoriteItemData>> GetFavoriteItems(
            string userGuid
        );


        /// <summary>
        /// All four parameters fill query keys of the same name, and the reply is a single
        /// OrderItemData rather than a list.
        /// </summary>
        [Get("/user/item?userGuid={userGuid}&orderItemId={orderItemId}&unitOfMeasureId={unitOfMeasureId}&locationGuid={locationGuid}")]
        Task<OrderItemData> GetFavoriteItem(
            string userGuid,
            int orderItemId,
            int unitOfMeasureId,
            string locationGuid
        );


        [Get("/user/locations?userGuid={userGuid}")]
        Task<List<StoreItemData>> GetFavoriteLocation(
            string userGuid
        );


        [Get("/user/overview?userGuid={userGuid}")]
        Task<UserOverviewData> GetUserOverview(
            string userGuid
        );


        [Delete("/user/cards/remove?userGuid={userGuid}&discountCardId={discountCardId}")]
        Task<ResultMessageData> RemoveCard(
            string userGuid,
            int discountCardId
        );


        [Get("/user/cards?userGuid={userGuid}")]
        Task<List<CardData>> GetCards(
            string userGuid
        );


        [Post("/user/cards/activate")]
        Task<CardData> ActivateCard(
            SaveBuddyCardData card
        );


        [Delete("/user/location?userGuid={userGuid}&locationGuid={locationGuid}")]
        Task<ResultMessageData> RemoveFavoriteStore(
            string userGuid,
            string locationGuid
        );


        /// <summary>
        /// Sends the same DELETE request as DeleteAddress, with the same userGuid and addressId
        /// query values.
        /// </summary>
        [Delete("/user/address?userGuid={userGuid}&addressId={addressId}")]
        Task<ResultMessageData> RemoveFavoriteAddress(
            string userGuid,
            int addressId
        );


        /// <summary>
        /// Only userGuid is sent; no card identifier is part of this request.
        /// </summary>
        [Delete("/user/creditcard?userGuid={userGuid}")]
        Task<ResultMessageData> DeleteSavedCreditCard(
            string userGuid
        );


        [Delete("/user?userGuid={userGuid}")]
        Task<ResultMessageData> DeleteProfile(string userGuid);

        /// <summary>
        /// Calls the discount_codes route and reads the items as RewardData.
        /// </summary>
        [Get("/user/discount_codes?userGuid={userGuid}")]
        Task<List<RewardData>> GetRewards(string userGuid);

    }
}
