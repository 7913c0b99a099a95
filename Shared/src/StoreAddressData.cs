/*
 * Carries a store's delivery terms for one address, together with a status for each street block.
 */
using System.Collections.Generic;

namespace Shared
{
    /// <summary>
    /// How a store serves one delivery address: quotes, taxes, minimum and street restrictions.
    /// </summary>
    public class StoreAddressData
    {
        public string DivisionGuid { get; set; }
        public string MapCoordinate { get; set; }
        public decimal MinimumDeliveryAmount { get; set; }
        public List<TaxData> Taxes { get; set; }
        public List<QuoteTime> QuoteTimes { get; set; }
        public List<StreetBlockStatus> StreetBlockStatuses { get; set; }
    }

    /// <summary>
    /// One street block's delivery state, with its own fee, minimum and schedule, held apart from
    /// the address-level MinimumDeliveryAmount.
    /// </summary>
    public class StreetBlockStatus
    {
        public string Description { get; set; }
        public bool StopDelivery { get; set; }
        public bool BadWeatherStreet { get; set; }
        public bool ExtendedDeliveryRange { get; set; }
        public bool ScheduleIndicatesNoDelivery { get; set; }
        public StoreScheduleData Schedule { get; set; }
        public decimal DeliveryFee { get; set; }
        public decimal MinimumDeliveryAmount { get; set; }
    }
}
