/*
 * Holds in-memory state for the current app session: user token, entity, cached menu, discounts,
 * payment options, tip, cart amount, and feature and checkout flags. Nothing in this class is
 * persisted. The extension methods give read shortcuts over it. The three reset methods clear
 * different scopes: Clear resets the session, ClearPayments resets only the payment list, and
 * ClearOrderSettings resets only per-order checkout values.
 */
using Orders.Api.Data;
using Orders.ViewModels;
using Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Orders.Services
{
    public static class SessionServicesExtensions
    {
        /// <summary>
        /// Wraps UserToken in an already completed task so it fits a token delegate; the value is
        /// read at call time.
        /// </summary>
        public static Task<string> GetAuthToken(this ISessionServices sessionServices)
            => Task.FromResult(sessionServices.UserToken);

        public static List<DiscountData> GetDiscounts(this ISessionServices sessionServices)
            => sessionServices.Discounts;

        /// <summary>
        /// Returns null, not an empty list, while Discounts is null. That is its state from
        /// construction until Clear runs or the list is assigned.
        /// </summary>
        public static List<DiscountData> GetAutomaticDiscounts(this ISessionServices sessionServices)
            => sessionServices.Discounts?.Where(x => x.IsAutomatic).ToList();

        /// <summary>
        /// Null when GlobalSettings has not been set.
        /// </summary>
        public static List<PageMessageData> GetPageMessages(this ISessionServices sessionServices)
            => sessionServices.GlobalSettings?.OnlineOrderPages;
    }

    public class SessionServices : ISessionServices
    {
        /// <summary>
        /// Only three collections start out non-null. Discounts, PaymentsUsed,
        /// StoreAvailablePayments and ContactlessList stay null until Clear runs or they are
        /// assigned.
        /// </summary>
        public SessionServices()
        {
            CachedMenu = new CachedMenu();
            OutOfStockItems = new List<OutOfStockItemData>();
            RemovedDiscounts = new List<DiscountData>();
        }

        public int EntityId { get; set; }

        public string EntityName { get; set; }

        public string UserToken { get; set; }

        public CachedMenu CachedMenu { get; set; }

        public List<DiscountData> Discounts { get; set; }

        public List<ActivePaymentMethod> PaymentsUsed { get; set; }

        public List<PaymentData> StoreAvailablePayments { get; set; }

        public List<string> ContactlessList { get; set; }

        public GlobalSettingsData GlobalSettings { get; set; }

        public int OrderHistoryCount { get; set; }

        public List<OutOfStockItemData> OutOfStockItems { get; set; }
        public List<DiscountData> RemovedDiscounts { get; set; }
        public Tip SelectedTip { get; set; }
        public decimal LastCartAmount { get; set; }
        public bool GuestAllowCashPayment { get; set; }
        public bool AllowApplePay { get; set; }
        public bool AllowGooglePay { get; set; }
        public string WelcomeImage { get; set; }
        public string LoginImage { get; set; }
        public string ForgotPasswordImage { get; set; }
        public bool RefreshFavoriteItems { get; set; }
        public bool AdjustDeliveryFeeToReachMinimumDelivery { get; set; }
        public bool NotificationPermissionAsked { get; set; }
        public bool RegisteredOnCheckout { get; set; }
        public bool CartUpSellAsked { get; set; }
        public string EmailRegisteredOnCheckout { get; set; }
        public bool AllowCashForPickup { get; set; }
        public bool AllowCashForDelivery { get; set; }
        public bool AllowCreditCardForPickup { get; set; }
        public bool AllowCreditCardForDelivery { get; set; }

        /// <summary>
        /// Replaces each collection with a new empty instance rather than emptying it, so a caller
        /// still holding an old list keeps its contents. GlobalSettings and the three image strings
        /// are not reset.
        /// </summary>
        public void Clear()
        {
            UserToken = null;
            // -1 after Clear, whereas a freshly constructed instance holds 0 until Clear runs.
            EntityId = -1;
            EntityName = null;
            CachedMenu = new CachedMenu();
            Discounts = new List<DiscountData>();
            PaymentsUsed = new List<ActivePaymentMethod>();
            StoreAvailablePayments = new List<PaymentData>();
            ContactlessList = new List<string>();
            OutOfStockItems = new List<OutOfStockItemData>();
            RemovedDiscounts = new List<DiscountData>();
            OrderHistoryCount = 0;
            SelectedTip = null;
            LastCartAmount = decimal.Zero;
            AllowGooglePay = AllowApplePay = GuestAllowCashPayment = RefreshFavoriteItems = false;
            AdjustDeliveryFeeToReachMinimumDelivery = false;
            NotificationPermissionAsked = false;
            RegisteredOnCheckout = false;
            CartUpSellAsked = false;
            EmailRegisteredOnCheckout = string.Empty;
            AllowCashForDelivery = AllowCashForPickup = AllowCreditCardForPickup = AllowCreditCardForDelivery = false;
    }

        public void ClearPayments() => PaymentsUsed = new List<ActivePaymentMethod>();

        /// <summary>
        /// Empties the existing list in place, unlike ClearPayments, which swaps in a new one.
        /// Anyone holding RemovedDiscounts therefore sees it emptied.
        /// </summary>
        public void ClearRemovedDiscounts() => RemovedDiscounts.Clear();

        /// <summary>
        /// Resets only the values tied to one checkout; user token, discounts, payments and menu
        /// survive.
        /// </summary>
        public void ClearOrderSettings()
        {
            SelectedTip = null;
            LastCartAmount = decimal.Zero;
            AdjustDeliveryFeeToReachMinimumDelivery = false;
            RegisteredOnCheckout = false;
            EmailRegisteredOnCheckout = String.Empty;
            CartUpSellAsked = false;
        }
    }

}
