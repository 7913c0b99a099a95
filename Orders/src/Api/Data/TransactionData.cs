/*
 * Shapes for card and gift card charges. TransactionData is the charge request, and
 * SaveTransactionData is the outcome with the approved amount, the balance and the card's last
 * four digits and logo. The setup request and response pair starts a hosted payment and returns an
 * id and a URL.
 */
using System;
using Shared;

namespace Orders.Api.Data
{
    /// <summary>
    /// A card or gift card charge.
    /// </summary>
    public class TransactionData
    {
        public string LocationGuid { get; set; }
        public string UserGuid { get; set; }
        public decimal Amount { get; set; }
        /// <summary>
        /// Card fields and GiftCardNumber share this one request type.
        /// </summary>
        public string CardNumber { get; set; }
        /// <summary>
        /// ExpirationDate is text, not a DateTime, so its format is whatever the sender writes.
        /// </summary>
        public string ExpirationDate { get; set; }
        public string Cvv { get; set; }
        public string Zipcode { get; set; }
        public string GiftCardNumber { get; set; }
        public string Code { get; set; }
        public bool SaveCard { get; set; }
    }

    public class SaveTransactionData
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public string TransactionId { get; set; }
        public string ReferenceNumber { get; set; }
        public decimal ApprovedAmount { get; set; }
        public decimal Balance { get; set; }
        public string LastFour { get; set; }
        public string CardLogo { get; set; }
    }

    public class TransactionSetupRequestData
    {
        public string LocationGuid { get; set; }
        public string ReturnUrl { get; set; }
        public string DeviceId { get; set; }
        public string MobileSecret { get; set; }
        public bool IsTimed { get; set; }
        public DateTime? EstimatedOut { get; set; }
        /// <summary>
        /// This uses the OrderType type from Shared, whereas OrderData holds an int.
        /// </summary>
        public OrderType OrderType { get; set; }
    }

    public class TransactionSetupResponseData
    {
        public string TransactionSetupId { get; set; }
        public string Url { get; set; }
    }
}
