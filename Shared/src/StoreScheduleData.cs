using System;
using System.Collections.Generic;

namespace Shared
{
    public class StoreScheduleData
    {
        public int Id { get; set; }
        public WeekHoursData Hours { get; set; }
    }

    /// <summary>
    /// Open periods per weekday; a null day is closed.
    /// </summary>
    public class WeekHoursData
    {
        public List<PeriodData> Sunday { get; set; }
        public List<PeriodData> Monday { get; set; }
        public List<PeriodData> Tuesday { get; set; }
        public List<PeriodData> Wednesday { get; set; }
        public List<PeriodData> Thursday { get; set; }
        public List<PeriodData> Friday { get; set; }
        public List<PeriodData> Saturday { get; set; }
    }

    /// <summary>
    /// An open period of one day; ClosesAt before OpensAt (CloseNextDay) runs past midnight.
    /// </summary>
    public class PeriodData
    {
        public TimeSpan OpensAt { get; set; }
        public TimeSpan ClosesAt { get; set; }
        public bool CloseNextDay { get; set; }
    }

    /// <summary>
    /// A holiday restriction that repeats every year on Day and Month.
    /// </summary>
    public class StoreHolidayScheduleData
    {
        public int Id { get; set; }
        public int Day { get; set; }
        public int Month { get; set; }
        public TimeSpan StartTime { get; set; }
        public TimeSpan EndTime { get; set; }
        public bool EndNextDay { get; set; }
    }
}
