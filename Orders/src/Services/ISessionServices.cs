/*
 * Session-wide state shared across the app: the current entity and token, the cached menu,
 * discount and removed-discount lists, payment options and payments used, global settings, and
 * several UI flags. Every property is read-write, so any holder of the service can replace a list
 * or value. The four Clear methods reset parts of this state, but which parts each one resets
 * depends on the implementation.
 */
using Orders.Api.Data;
using Orders.ViewModels;
using Shared;
using System.Collections.Generic;

namespace Orders.Services
{
    public interface ISessionServices
    {
        int EntityId { get; set; }

        string EntityName { get; set; }

        /// <summary>
        /// This is separate from IStorageServices.UserToken; nothing in either interface keeps the
        /// two in step.
        /// </summary>
        string UserToken { get; set; }

        void Clear();

        void ClearPayments();

        void ClearRemovedDiscounts();

        CachedMenu CachedMenu { get; set; }

        List<DiscountData> Discounts { get; set; }

        List<ActivePaymentMethod> PaymentsUsed { get; set; }

        List<PaymentData> StoreAvailablePayments { get; set; }

        List<string> ContactlessList { get; set; }

        GlobalSettingsData GlobalSettings { get; set; }

        int OrderHistoryCount { get; set; }

        List<OutOfStockItemData> OutOfStockItems { get; set; }

        List<DiscountData> RemovedDiscounts { get; set; }

        Tip SelectedTip { get; set; }

        /// <summary>
        /// The decimal type keeps cart amounts exact in base ten, which double cannot do.
        /// </summary>
        decimal LastCartAmount { get; set; }

        bool GuestAllowCashPayment { get; set; }

        bool AllowApplePay { get; set; }

        bool AllowGooglePay { get; set; }

        string WelcomeImage { get; set; }

        string LoginImage { get; set; }

        string ForgotPasswordImage { get; set; }

        bool RefreshFavoriteItems { get; set; }

        bool AdjustDeliveryFeeToReachMinimumDelivery { get; set; }

        bool NotificationPermissionAsked { get; set; }

        bool RegisteredOnCheckout { get; set; }

        bool CartUpSellAsked { get; set; }

        string EmailRegisteredOnCheckout { get; set; }

        bool AllowCashForPickup { get; set; }

        bool AllowCashForDelivery { get; set; }

        bool AllowCreditCardForPickup { get; set; }

        bool AllowCreditCardForDelivery { get; set; }

        void ClearOrderSettings();
    }
}
