/*
 * Shapes for an order's progress and its rating. OrderStatusData is what placing an order and
 * polling its status return: the outcome, order number, timing, the location's address and
 * coordinates, and the money amounts. Status lists the server's order states, and RatingData sends
 * a user's rating of an order.
 */
using System;

namespace Orders.Api.Data
{
    /// <summary>
    /// Reply of PlaceOrder and of the order status poll. Status is the lower-case name of a
    /// Status value; ProgressStatus is an OrderProgressStatus value.
    /// </summary>
    public class OrderStatusData
    {
        public string OrderGuid { get; set; }
        /// <summary>
        /// OrderNumber is nullable, so a reply can come without an order number.
        /// </summary>
        public int? OrderNumber { get; set; }
        /// <summary>
        /// Status is text, not the Status enum, so "away" matches Status.Away only after the enum
        /// name is lower-cased or the two are compared ignoring case.
        /// </summary>
        public string Status { get; set; }
        public int ProgressStatus { get; set; }
        public bool Success { get; set; }
        public string Message { get; set; }
        public int OrderTypeId { get; set; }
        public bool Timed { get; set; }
        /// <summary>
        /// QuoteTime arrives as text, while EstimatedOut is a nullable DateTime.
        /// </summary>
        public string QuoteTime { get; set; }
        public DateTime? EstimatedOut { get; set; }
        public string LocationName { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string ProvinceState { get; set; }
        public string Zipcode { get; set; }
        /// <summary>
        /// Latitude and Longitude are plain doubles, so a reply without coordinates leaves both at
        /// 0.
        /// </summary>
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Mobile { get; set; }
        public bool Contactless { get; set; }
        public string ContactlessUrl { get; set; }
        public decimal Subtotal { get; set; }
        public decimal DiscountTotal { get; set; }
        public decimal TaxTotal { get; set; }
        public decimal DeliveryCharge { get; set; }
        public decimal Total { get; set; }
        public decimal CashDue { get; set; }
    }

    /// <summary>
    /// The statuses an order goes through on the server.
    /// </summary>
    public enum Status
    {
        /// <summary>
        /// In declared order, Placed is 0 and Rejected is 8; reordering the members changes these
        /// numbers.
        /// </summary>
        Placed,
        Ordering,
        Away,
        Delivered,
        Complete,
        Closed,
        Voided,
        Deleted,
        Rejected
    }

    public class RatingData
    {
        public string UserGuid { get; set; }
        public string OrderGuid { get; set; }
        /// <summary>
        /// Rating is a plain int, and no range is enforced in this type.
        /// </summary>
        public int Rating { get; set; }
        public string Message { get; set; }
        public string Resolution { get; set; }
        public int ApplicationType { get; set; }
    }
}
