/*
 * Holds one store's location, service options, charges and schedule state. Apart from StoreTime,
 * which is computed on every read, each member is a plain property with no logic. The status
 * members therefore keep whatever was last assigned and do not follow the clock.
 */
using System;
using System.Collections.Generic;

namespace Shared
{
    /// <summary>
    /// A store as the lookup sends it. The schedule and status members below the server's fields
    /// are filled on the device by StoreHelper.
    /// </summary>
    public class StoreItemData
    {
        public string LocationGuid { get; set; }
        public string DivisionName { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string ProvinceState { get; set; }
        public string PostalZip { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        /// <summary>
        /// Hours from UTC as a double, so fractional zones work: with -5 and UTC 19:00, StoreTime
        /// reads 14:00, and with 5.5 and UTC 10:00 it reads 15:30.
        /// </summary>
        public double GmtOffset { get; set; }

        /// <summary>
        /// The store's local time now: UTC plus GmtOffset hours.
        /// </summary>
        public DateTime StoreTime => DateTime.UtcNow.AddHours(GmtOffset);

        public double Distance { get; set; }

        public bool Delivery { get; set; }
        public bool Pickup { get; set; }
        public bool DineIn { get; set; }
        public bool DeliveryAllowOnline { get; set; }
        public bool PickupAllowOnline { get; set; }
        public bool DineInAllowOnline { get; set; }
        public string DeliveryReason { get; set; }
        public string PickupReason { get; set; }
        public string DineInReason { get; set; }
        public bool ShowingOffline { get; set; }
        public bool AllowTimedDelivery { get; set; }
        public bool AllowTimedPickup { get; set; }
        public bool AllowPredateDelivery { get; set; }
        public bool AllowPredatePickup { get; set; }
        public bool AllowTimedOrdersAtOpen { get; set; }
        public int AllowedDaysForPredates { get; set; }
        public int TimedOrderInterval { get; set; }
        public bool AllowCurbside { get; set; }
        public bool AllowNoContactDelivery { get; set; }
        public bool HasPickupWindow { get; set; }
        public bool AllowingExtendedRange { get; set; }
        public bool HavingBadWeather { get; set; }
        /// <summary>
        /// Nullable, unlike the other numbers, so callers have to check for a missing quote before
        /// use.
        /// </summary>
        public int? DeliveryQuoteTime { get; set; }
        public int? PickupQuoteTime { get; set; }
        public int? DineInQuoteTime { get; set; }
        public List<QuoteTime> QuoteTimes { get; set; }
        public decimal DeliveryCharge { get; set; }
        public int DeliveryChargeTaxcode { get; set; }
        public bool IsDeliveryChargeTaxable { get; set; }
        public decimal MinimumDeliveryAmount { get; set; }
        public bool ShowItemDropShadows { get; set; }
        public bool ShowCategoryDropShadows { get; set; }

        /// <summary>
        /// Ids that point into the schedule lists sent next to the stores; the objects they resolve
        /// to go in the members further down.
        /// </summary>
        public int DeliveryScheduleId { get; set; }
        public int PickupScheduleId { get; set; }
        public int DineInScheduleId { get; set; }
        /// <summary>
        /// Holds ids only; the matching holiday schedule objects belong in HolidaySchedulesData.
        /// </summary>
        public List<int> HolidaySchedules { get; set; }

        public StoreScheduleData DeliverySchedule { get; set; }
        public StoreScheduleData PickupSchedule { get; set; }
        public StoreScheduleData DineInSchedule { get; set; }
        public List<StoreHolidayScheduleData> HolidaySchedulesData { get; set; }
        public Dictionary<int, List<PeriodData>> Schedule { get; set; }
        public List<PeriodData> TodayPeriods { get; set; }
        public PeriodData CurrentPeriod { get; set; }
        /// <summary>
        /// Stays DateTime.MinValue until assigned, since it is a non-nullable struct.
        /// </summary>
        public DateTime NextClose { get; set; }
        public StoreAddressData DeliveryAddressStatus { get; set; }
        public string EstimatedTime { get; set; }
        public bool HasIntervalQuote { get; set; }

        /// <summary>
        /// Nothing here ties these flags to each other or to the text fields below, so whoever
        /// updates one has to update the rest.
        /// </summary>
        public bool IsOpen { get; set; }
        public bool ClosedOrClosing { get; set; }
        public bool ClosedByHoliday { get; set; }
        public bool ClosedByReason { get; set; }
        public bool RestrictedByReason { get; set; }
        public bool OpenTodayAgain { get; set; }
        public bool OpenTomorrow { get; set; }
        public string StoreStatus { get; set; }
        public string OpensAt { get; set; }
        public string ClosesAt { get; set; }
        public string ClosedBetween { get; set; }
        public string NextOpenDay { get; set; }
        public string TodaySchedule { get; set; }
    }
}
