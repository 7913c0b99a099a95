/*
 * Calls StoreItemData.UpdateStoreSchedule directly, without the app, on pickup stores built by
 * Store and Period. Store sets GmtOffset so that the store's local clock reads a chosen hour
 * today, which gives each case a fixed local time. Each test then reads back IsOpen, StoreStatus
 * and the related flags that the update sets. The constructor sets the current culture to the
 * invariant culture before each test.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Shared;
using Xunit;

namespace Orders.Tests
{
    public class StoreStatusTests
    {
        public StoreStatusTests()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// A pickup store whose every day has the given periods, with GmtOffset set so that its
        /// local time now is the given hour of today (UTC date).
        /// </summary>
        static StoreItemData Store(double localHour, params PeriodData[] periods)
        {
            // utcNow is read once, so the offset is exact. For example, at 15:00 UTC a localHour
            // of 12 gives 00:00 + 12h − 15:00 = −3 hours.
            var utcNow = DateTime.UtcNow;
            // All seven days share one list, so Monday[0] is the same period object as every other
            // day's.
            var days = new List<PeriodData>(periods);
            return new StoreItemData
            {
                Pickup = true,
                GmtOffset = (utcNow.Date.AddHours(localHour) - utcNow).TotalHours,
                PickupSchedule = new StoreScheduleData
                {
                    Hours = new WeekHoursData { Sunday = days, Monday = days, Tuesday = days, Wednesday = days, Thursday = days, Friday = days, Saturday = days },
                },
                HolidaySchedulesData = new List<StoreHolidayScheduleData>(),
            };
        }

        /// <summary>
        /// A closing hour below the opening hour marks the period as ending the next day; for
        /// example, Period(18, 2) closes at 2 AM.
        /// </summary>
        static PeriodData Period(int opens, int closes) =>
            new PeriodData { OpensAt = TimeSpan.FromHours(opens), ClosesAt = TimeSpan.FromHours(closes), CloseNextDay = closes < opens };

        [Theory]
        [InlineData(12, true, "Pickup: 11 AM - 10 PM ")]
        [InlineData(21.5, true, "Closing soon (reopens tomorrow at 11 AM)")]
        [InlineData(9, false, "Opens at 11 AM")]
        [InlineData(23, false, "Opens tomorrow at 11 AM")]
        public void TheStatusFollowsTheStoreLocalTime(double localHour, bool isOpen, string status)
        {
            // With hours 11 to 22, noon is inside them, 21.5 is open but past 21 so it counts as
            // closing, 9 is before today's opening, and 23 is after closing so the next opening is
            // tomorrow.
            var store = Store(localHour, Period(11, 22));

            store.UpdateStoreSchedule(OrderType.Pickup);

            Assert.Equal(isOpen, store.IsOpen);
            Assert.Equal(status, store.StoreStatus);
            Assert.Equal(!isOpen || localHour > 21, store.ClosedOrClosing);
        }

        [Theory]
        [InlineData(19, true)]
        [InlineData(1, true)]
        [InlineData(3, false)]
        public void APeriodClosingTheNextDayIsOpenPastMidnight(double localHour, bool isOpen)
        {
            // With hours 18 to 2, 19 and 1 AM are open and 3 AM is not. Because every day shares
            // one list, the Monday entry equals the current period whichever day it is.
            var store = Store(localHour, Period(18, 2));

            store.UpdateStoreSchedule(OrderType.Pickup);

            Assert.Equal(isOpen, store.IsOpen);
            Assert.Equal(isOpen ? store.PickupSchedule.Hours.Monday[0] : null, store.CurrentPeriod);
        }

        [Theory]
        [InlineData(23, "Closed for Holiday")]
        [InlineData(15, "Opens at 3 PM")]
        public void AHolidayClosesTheStoreUntilItEnds(int holidayEnds, string status)
        {
            var store = Store(12, Period(11, 22));
            // The store's local date, taken from the offset that Store set, supplies the holiday's
            // day and month.
            var today = DateTime.UtcNow.AddHours(store.GmtOffset);
            // The holiday runs from midnight to holidayEnds, so at local noon the store is closed.
            // Ending at 23 gives the holiday status, and ending at 15 names the reopening at 3 PM.
            store.HolidaySchedulesData.Add(new StoreHolidayScheduleData { Day = today.Day, Month = today.Month, StartTime = TimeSpan.Zero, EndTime = TimeSpan.FromHours(holidayEnds) });

            store.UpdateStoreSchedule(OrderType.Pickup);

            Assert.False(store.IsOpen);
            Assert.True(store.ClosedByHoliday);
            Assert.Equal(status, store.StoreStatus);
        }

        [Theory]
        [InlineData(12, true, "Open today until 1 PM")]
        [InlineData(15, false, "Opens at 7 PM")]
        [InlineData(20, true, "Pickup: 11 AM - 10 PM ")]
        public void AHolidayInTheAfternoonClosesTheStoreOnlyWhileItLasts(double localHour, bool isOpen, string status)
        {
            var store = Store(localHour, Period(11, 22));
            var today = DateTime.UtcNow.AddHours(store.GmtOffset);
            // The holiday runs from 13 to 19 inside hours of 11 to 22. At noon the store is open
            // until the holiday starts, at 15 it is closed until 7 PM, and at 20 the regular hours
            // apply again.
            store.HolidaySchedulesData.Add(new StoreHolidayScheduleData { Day = today.Day, Month = today.Month, StartTime = TimeSpan.FromHours(13), EndTime = TimeSpan.FromHours(19) });

            store.UpdateStoreSchedule(OrderType.Pickup);

            Assert.Equal(isOpen, store.IsOpen);
            Assert.Equal(status, store.StoreStatus);
        }

        [Fact]
        public void AStoreWithNoHoursAllWeekIsClosed()
        {
            var store = Store(12);

            // With no periods on any day, the update must still return. The five-second Wait fails
            // the test rather than letting it hang.
            Assert.True(Task.Run(() => store.UpdateStoreSchedule(OrderType.Pickup)).Wait(5000));
            Assert.False(store.IsOpen);
            Assert.Equal("Closed", store.StoreStatus);
        }

        [Fact]
        public void AStoreThatDoesNotOfferTheOrderTypeIsClosedWithItsReason()
        {
            var store = Store(12, Period(11, 22));
            // Pickup is switched off with a reason. The reason becomes the status and
            // ClosedByReason is set, even though the hours would have the store open.
            store.Pickup = false;
            store.PickupReason = "No pickup today";

            store.UpdateStoreSchedule(OrderType.Pickup);

            Assert.False(store.IsOpen);
            Assert.True(store.ClosedByReason);
            Assert.Equal("No pickup today", store.StoreStatus);
        }
    }
}
