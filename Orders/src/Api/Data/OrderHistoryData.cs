using System;
using System.Collections.Generic;

namespace Orders.Api.Data
{
    public class OrderHistoryData
    {
        public List<OrderTemplate> CompletedOrders { get; set; }
        public List<OrderTemplate> PendingOrders { get; set; }
    }
}

namespace Orders
{
    /// <summary>
    /// One order in the history lists. Declared in Orders so that the view models that do not
    /// import Orders.Api.Data (Order.cs) see it.
    /// </summary>
    public class OrderTemplate
    {
        public string OrderGuid { get; set; }
        public string DivisionGuid { get; set; }
        public string Division { get; set; }
        public string Address { get; set; }
        public string Description { get; set; }
        public string OrderName { get; set; }
        public string OrderType { get; set; }
        public int OrderTypeId { get; set; }
        public DateTime? PlacedDate { get; set; }
        public DateTime? QuoteDate { get; set; }
        public DateTime? DeliveredDate { get; set; }
        public int MinutesRemaining { get; set; }
        public bool Rated { get; set; }
    }
}
