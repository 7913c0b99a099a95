using System.Collections.Generic;

namespace Shared
{
    /// <summary>
    /// One store with the schedules its ids point at.
    /// </summary>
    public class StoreData
    {
        public StoreItemData Location { get; set; }
        public List<StoreScheduleData> Schedules { get; set; }
        public List<StoreHolidayScheduleData> HolidaySchedules { get; set; }
    }

    /// <summary>
    /// The store lookup: every store, and the schedules they share.
    /// </summary>
    public class StoresData
    {
        public List<StoreItemData> Stores { get; set; }
        public List<StoreScheduleData> Schedules { get; set; }
        public List<StoreHolidayScheduleData> HolidaySchedules { get; set; }
    }

    public class StoreStatusData
    {
        public List<QuoteTime> QuoteTimes { get; set; }
    }
}
