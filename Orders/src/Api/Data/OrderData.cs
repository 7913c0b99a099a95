/*
 * Order shapes sent when placing an order and returned when an order is recalled. OrderData holds
 * the totals, discounts and promo codes, and a list of seats. Each seat carries its own items,
 * payments and taxes. OrderDetailsData holds the contact, address, notes, timing and tip.
 */
using System;
using System.Collections.Generic;
using Shared;

namespace Orders.Api.Data
{
    /// <summary>
    /// An order: sent by PlaceOrder and returned by the historical order recall.
    /// </summary>
    public class OrderData
    {
        public string OrderGuid { get; set; }
        public string UserGuid { get; set; }
        public string DivisionGuid { get; set; }
        /// <summary>
        /// OrderType is held as an int here, unlike the OrderType-typed property of
        /// TransactionSetupRequestData.
        /// </summary>
        public int OrderType { get; set; }
        public OrderDetailsData OrderDetails { get; set; }
        public List<OrderSeatData> Seats { get; set; }
        public List<OrderDiscountItem> Discounts { get; set; }
        public List<string> PromoCodes { get; set; }
        /// <summary>
        /// Nothing in this type computes Total from the other amounts; each one is a stored value.
        /// </summary>
        public decimal Subtotal { get; set; }
        public decimal DiscountTotal { get; set; }
        public decimal TaxTotal { get; set; }
        public decimal DeliveryCharge { get; set; }
        public decimal Total { get; set; }
    }

    public class OrderDetailsData
    {
        public OrderAddressData Address { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Note { get; set; }
        public string DriverInstructions { get; set; }
        public bool Contactless { get; set; }
        public bool IsTimed { get; set; }
        /// <summary>
        /// EstimatedOut is nullable, so an order can come without an estimated time.
        /// </summary>
        public DateTime? EstimatedOut { get; set; }
        public decimal Tip { get; set; }
    }

    public class OrderSeatData
    {
        public List<OrderItemData> Items { get; set; }
        public List<OrderPaymentData> Payments { get; set; }
        public List<SeatTaxData> Taxes { get; set; }
    }

    /// <summary>
    /// A payment of a seat. TypeId is a PaymentMethodType value.
    /// </summary>
    public class OrderPaymentData
    {
        /// <summary>
        /// TypeId is a plain int; Token and TransactionId are opaque strings carried alongside the
        /// amount.
        /// </summary>
        public int TypeId { get; set; }
        public string Name { get; set; }
        public decimal Amount { get; set; }
        public string Token { get; set; }
        public string TransactionId { get; set; }
        public bool Save { get; set; }
    }
}
