/*
 * Computes a store's open state and status text from its weekly schedules, holiday entries,
 * street-block closures and quote times, and checks whether a requested order time can be
 * accepted. UpdateStoreData selects the schedule for each order type, then UpdateStoreSchedule
 * works in the store's local time (UTC plus GmtOffset hours). It finds the current period and
 * calls private helpers in a fixed order, each writing fields on the same StoreItemData that later
 * helpers read. A period flagged CloseNextDay, or closing earlier than it opens, runs past
 * midnight, so the open checks also look at the previous day's periods. Later steps overwrite
 * status text set by earlier ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Shared
{
	public static class StoreHelper
	{
		/// <summary>
		/// Only entries already in store.QuoteTimes with a matching OrderType are changed; quotes
		/// for order types the store lacks are dropped, and a null or empty list changes nothing.
		/// </summary>
		public static void UpdateQuoteTimes(this StoreItemData store, List<QuoteTime> quoteTimes)
		{
			if (quoteTimes is null || !(quoteTimes.Any()))
			{
				return;
			}

			foreach (var quote in quoteTimes)
			{
				QuoteTime currentQuote = store.QuoteTimes.FirstOrDefault(x => x.OrderType == quote.OrderType);
				if (currentQuote != null)
				{
					currentQuote.LowQuote = quote.LowQuote;
					currentQuote.HighQuote = quote.HighQuote;
				}
			}
		}

		public static void UpdateStoreData(this StoreItemData store, StoreData data, OrderType orderType)
		{
			// Each schedule is matched by the location's schedule id; no match leaves that order
			// type's schedule null, which later makes it closed and rejects every order time.
			store.DeliverySchedule = data.Schedules.FirstOrDefault(x => x.Id == data.Location.DeliveryScheduleId);
			store.PickupSchedule = data.Schedules.FirstOrDefault(x => x.Id == data.Location.PickupScheduleId);
			store.DineInSchedule = data.Schedules.FirstOrDefault(x => x.Id == data.Location.DineInScheduleId);
			store.HolidaySchedulesData = data.HolidaySchedules.ToList();

			UpdateQuoteTime(store, data.Location.QuoteTimes, orderType);
			// Runs after the schedules and holidays above are assigned, because it reads them.
			UpdateStoreSchedule(store, orderType);
		}

		public static bool IsScheduleTimeValid(this StoreItemData store, OrderType orderType, DateTime scheduleTime)
		{
			// An order type the store has switched off, or an offline store, rejects every time
			// before any schedule is read.
			if ((orderType == OrderType.Delivery && !store.Delivery) || (orderType == OrderType.Pickup && !store.Pickup)
						|| orderType == OrderType.DineIn && !store.DineIn)
			{
				return false;
			}

			if (store.ShowingOffline)
			{
				return false;
			}

			StoreScheduleData schedule = null;
			int quoteTime = 0;

			switch (orderType)
			{
				case OrderType.Delivery:
					schedule = store.DeliverySchedule;
					quoteTime = store.DeliveryQuoteTime ?? 0;
					break;

				case OrderType.Pickup:
					schedule = store.PickupSchedule;
					quoteTime = store.PickupQuoteTime ?? 0;
					break;

				case OrderType.DineIn:
					schedule = store.DineInSchedule;
					quoteTime = store.DineInQuoteTime ?? 0;
					break;
			}

			if (schedule == null)
			{
				return false;
			}

			DayOfWeek dayOfWeek = scheduleTime.DayOfWeek;
			TimeSpan time = scheduleTime.TimeOfDay;
			// Earliest acceptable time: the store's current time plus the quote in minutes. With
			// StoreTime 12:00 and a 30-minute quote, 12:20 is rejected and 12:40 can pass.
			DateTime timeWithQuote = store.StoreTime.Add(TimeSpan.FromMinutes(quoteTime));

			List<PeriodData> schedulePeriods = null;
			List<PeriodData> prevDaySchedulePeriods = null;

			// Takes the requested day's periods and the day before, whose overnight periods can
			// cover the early hours.
			switch (dayOfWeek)
			{
				case DayOfWeek.Sunday:
					schedulePeriods = schedule.Hours.Sunday;
					prevDaySchedulePeriods = schedule.Hours.Saturday;
					break;

				case DayOfWeek.Monday:
					schedulePeriods = schedule.Hours.Monday;
					prevDaySchedulePeriods = schedule.Hours.Sunday;
					break;

				case DayOfWeek.Tuesday:
					schedulePeriods = schedule.Hours.Tuesday;
					prevDaySchedulePeriods = schedule.Hours.Monday;
					break;

				case DayOfWeek.Wednesday:
					schedulePeriods = schedule.Hours.Wednesday;
					prevDaySchedulePeriods = schedule.Hours.Tuesday;
					break;

				case DayOfWeek.Thursday:
					schedulePeriods = schedule.Hours.Thursday;
					prevDaySchedulePeriods = schedule.Hours.Wednesday;
					break;

				case DayOfWeek.Friday:
					schedulePeriods = schedule.Hours.Friday;
					prevDaySchedulePeriods = schedule.Hours.Thursday;
					break;

				case DayOfWeek.Saturday:
					schedulePeriods = schedule.Hours.Saturday;
					prevDaySchedulePeriods = schedule.Hours.Friday;
					break;
			}

			// No periods listed for the requested day rejects it, even if the previous day's
			// overnight period would cover the time.
			if (schedulePeriods is null)
			{
				return false;
			}

			bool closedStreet = false;

			if (store.DeliveryAddressStatus != null)
			{
				List<StreetBlockStatus> streetBlocs = store.DeliveryAddressStatus.StreetBlockStatuses;
				if (streetBlocs != null)
				{
					foreach (var streetBlock in streetBlocs)
					{
						// A block counts only if it stops delivery, if it is a bad-weather block
						// only while the store has bad weather, and if it is an extended-range
						// block only while extended range is off. This check runs for every order
						// type.
						if (streetBlock.StopDelivery && (!streetBlock.BadWeatherStreet || store.HavingBadWeather)
							&& (!streetBlock.ExtendedDeliveryRange || !store.AllowingExtendedRange))
						{
							if (streetBlock.Schedule != null && streetBlock.Schedule.Hours != null)
							{
								bool inSupposedTime = StoreHelper.TimeIsInSchedule(streetBlock.Schedule, scheduleTime);
								bool noDeliveryTime = streetBlock.ScheduleIndicatesNoDelivery;

								// Closed when both flags agree: inside a no-delivery schedule, or
								// outside a delivery-hours schedule.
								if ((inSupposedTime && noDeliveryTime) || (!inSupposedTime && !noDeliveryTime))
								{
									closedStreet = true;
									break;
								}
							}
							else
							{
								closedStreet = true;
								break;
							}
						}
					}
				}
			}

			// A CloseNextDay period matches from its opening to midnight, and other periods match
			// with both bounds inclusive. For a 22:00 to 02:00 overnight period, 23:30 matches
			// here and 01:00 the next day matches through the previous-day check.
			bool scheduledTimeValid = timeWithQuote < scheduleTime
				&& schedulePeriods.Any(x => (x.CloseNextDay && x.OpensAt <= time)
					 || (!x.CloseNextDay && x.OpensAt <= time && x.ClosesAt >= time));

			// Covers the small hours of an overnight period that began the previous day; this
			// path also applies the quote-time check.
			if (!scheduledTimeValid && prevDaySchedulePeriods != null)
			{
				scheduledTimeValid = timeWithQuote < scheduleTime && prevDaySchedulePeriods.Any(x => x.CloseNextDay && x.ClosesAt >= time);
			}

			bool inHolidayRestrictions = StoreHelper.IsInHolidayRestrictions(store.HolidaySchedulesData, scheduleTime.Date, scheduleTime.TimeOfDay);

			return scheduledTimeValid && !inHolidayRestrictions && !closedStreet;
		}

		/// <summary>
		/// Period selection here treats a period as overnight when ClosesAt is earlier than
		/// OpensAt, not by its CloseNextDay flag. IsOpen, NextClose and CurrentPeriod are set by
		/// the first period found open.
		/// </summary>
		public static void UpdateStoreSchedule(this StoreItemData store, OrderType selectedOrderType)
		{
			StoreScheduleData schedule = null;
			switch (selectedOrderType)
			{
				case OrderType.Delivery:
					schedule = store.DeliverySchedule;
					break;

				case OrderType.Pickup:
					schedule = store.PickupSchedule;
					break;

				case OrderType.DineIn:
					schedule = store.DineInSchedule;
					break;
			}

			if (schedule == null)
			{
				return;
			}

			var currentTime = DateTime.UtcNow;
			// Store-local clock. For example, 03:00 UTC on Tuesday with GmtOffset -5 gives Monday
			// 22:00, so day is 1.
			DateTime dateNow = currentTime.AddHours(store.GmtOffset);
			int day = ((int)dateNow.DayOfWeek);

			// Missing days become empty lists, so the helpers below can index any weekday without
			// a null check.
			var currentSchedule = new Dictionary<int, List<PeriodData>>
			{
				{ (int)DayOfWeek.Sunday, schedule.Hours.Sunday ?? new List<PeriodData>() },
				{ (int)DayOfWeek.Monday, schedule.Hours.Monday ?? new List<PeriodData>() },
				{ (int)DayOfWeek.Tuesday, schedule.Hours.Tuesday ?? new List<PeriodData>()},
				{ (int)DayOfWeek.Wednesday, schedule.Hours.Wednesday ?? new List<PeriodData>() },
				{ (int)DayOfWeek.Thursday, schedule.Hours.Thursday ?? new List<PeriodData>() },
				{ (int)DayOfWeek.Friday, schedule.Hours.Friday ?? new List<PeriodData>() },
				{ (int)DayOfWeek.Saturday, schedule.Hours.Saturday ?? new List<PeriodData>() }
			};

			store.Schedule = currentSchedule;
			store.TodayPeriods = currentSchedule[day];
			store.IsOpen = false;

			foreach (PeriodData period in currentSchedule[day])
			{
				bool isOpen;
				DateTime storeTimeClose;

				if (period.ClosesAt < period.OpensAt)
				{
					isOpen = period.OpensAt <= dateNow.TimeOfDay;
					// For 22:00 to 02:00 at 23:00, the store is open and closes at 02:00 on the
					// day after StoreTime's date.
					storeTimeClose = store.StoreTime.Date.AddDays(1).Add(period.ClosesAt);
				}
				else
				{
					isOpen = period.OpensAt <= dateNow.TimeOfDay && period.ClosesAt >= dateNow.TimeOfDay;
					storeTimeClose = store.StoreTime.Date.Add(period.ClosesAt);
				}

				store.IsOpen = isOpen;
				if (isOpen)
				{
					store.NextClose = storeTimeClose;
					store.CurrentPeriod = period;
					break;
				}
			}

			if (!store.IsOpen)
			{
				// Calculates from periods between prev and current day
				int prevDay = day == (int)DayOfWeek.Sunday ? (int)DayOfWeek.Saturday : day - 1;

				foreach (PeriodData period in currentSchedule[prevDay])
				{
					bool isOpen = false;
					DateTime storeTimeClose = default;

					if (period.ClosesAt < period.OpensAt)
					{
						isOpen = period.ClosesAt >= dateNow.TimeOfDay;
						storeTimeClose = store.StoreTime.Date.AddDays(1).Add(period.ClosesAt);
					}

					store.IsOpen = isOpen;
					if (isOpen)
					{
						store.NextClose = storeTimeClose;
						store.CurrentPeriod = period;
						break;
					}
				}
			}

			// SetNextOpenAndClose fills OpensAt, OpenTodayAgain and OpenTomorrow, which the next
			// calls read. The street-block and holiday steps can still switch IsOpen off, so the
			// branch below uses the final value.
			SetNextOpenAndClose(store, dateNow);
			SetTodayScheduleDescription(store, dateNow);
			SetStreetBlockStatus(store, dateNow);
			SetDivisionSwitchAndHolidays(store, dateNow, selectedOrderType);

			if (store.IsOpen)
			{
				SetClosedBetween(store, dateNow);
			}
			else
			{
				// Stores closed by a reason or a holiday keep the text those steps wrote; only an
				// ordinary closure gets the next-opening text.
				if (!store.ClosedByReason && !store.ClosedByHoliday)
				{
					SetCloseStoreStatus(store);
				}
			}
		}

		/// <summary>
		/// Tolerates a schedule with null Hours by treating every day as empty, which makes it
		/// return false. Bounds are inclusive, and yesterday's CloseNextDay periods cover today
		/// until their ClosesAt.
		/// </summary>
		public static bool TimeIsInSchedule(StoreScheduleData schedule, DateTime time)
		{
			var currentSchedule = new Dictionary<int, List<PeriodData>>
			{
				{ (int)DayOfWeek.Sunday, schedule.Hours?.Sunday ?? new List<PeriodData>() },
				{ (int)DayOfWeek.Monday, schedule.Hours?.Monday ?? new List<PeriodData>() },
				{ (int)DayOfWeek.Tuesday, schedule.Hours?.Tuesday ?? new List<PeriodData>()},
				{ (int)DayOfWeek.Wednesday, schedule.Hours?.Wednesday ?? new List<PeriodData>() },
				{ (int)DayOfWeek.Thursday, schedule.Hours?.Thursday ?? new List<PeriodData>() },
				{ (int)DayOfWeek.Friday, schedule.Hours?.Friday ?? new List<PeriodData>() },
				{ (int)DayOfWeek.Saturday, schedule.Hours?.Saturday ?? new List<PeriodData>() }
			};

			int day = (int)time.DayOfWeek;
			int prevDay = day == (int)DayOfWeek.Sunday ? (int)DayOfWeek.Saturday : day - 1;

			return currentSchedule[day].Any(x => x.OpensAt <= time.TimeOfDay && (x.CloseNextDay || x.ClosesAt >= time.TimeOfDay))
				|| currentSchedule[prevDay].Any(x => x.CloseNextDay && x.ClosesAt >= time.TimeOfDay);
		}

		/// <summary>
		/// Compares dates only: true when the estimate falls on a later calendar day than the
		/// store's local today, for example a store-local 23:00 with an estimate for the next
		/// morning. A null estimate gives false.
		/// </summary>
		public static bool IsEstimatedOutPredate(StoreItemData store, DateTime? estimatedOut)
		{
			if (!estimatedOut.HasValue)
			{
				return false;
			}

			var currentTime = DateTime.UtcNow;
			DateTime dateNow = currentTime.AddHours(store.GmtOffset);

			return dateNow.Date < estimatedOut.Value.Date;
		}

		static void SetCloseStoreStatus(StoreItemData store)
		{
			if (store.OpenTomorrow)
			{
				// OpensAt is text already built by ToFormat, so the format specifier has no effect
				// and the text is inserted unchanged.
				store.StoreStatus = string.Format("Opens tomorrow at {0:hh:mm tt}", store.OpensAt);
			}
			else if (store.OpenTodayAgain)
			{
				store.StoreStatus = string.Format("Opens at {0:hh:mm tt}", store.OpensAt);
			}
			else
			{
				store.StoreStatus = "Closed";
			}

			store.ClosedOrClosing = true;
		}

		/// <summary>
		/// Entries match by day and month in any year. The start is inclusive, and EndNextDay
		/// entries run to the end of the day. A null list means no restriction.
		/// </summary>
		public static bool IsInHolidayRestrictions(List<StoreHolidayScheduleData> holidaySchedules, DateTime date, TimeSpan time)
		{
			return holidaySchedules != null && holidaySchedules.Any(x => x.Day == date.Day && x.Month == date.Month
				&& x.StartTime <= time && (x.EndNextDay || x.EndTime >= time));
		}

		/// <summary>
		/// A timed block that applies sets RestrictedByReason, while a block with no schedule sets
		/// ClosedByReason, and only the latter suppresses the closed-status text later. The loop
		/// does not stop, so the last applying block's description is kept.
		/// </summary>
		static void SetStreetBlockStatus(StoreItemData store, DateTime now)
		{
			if (store.DeliveryAddressStatus != null)
			{
				foreach (var streetBlock in store.DeliveryAddressStatus.StreetBlockStatuses ?? new List<StreetBlockStatus>())
				{
					if (streetBlock.StopDelivery && (!streetBlock.BadWeatherStreet || store.HavingBadWeather)
						&& (!streetBlock.ExtendedDeliveryRange || !store.AllowingExtendedRange))
					{
						if (streetBlock.Schedule != null && streetBlock.Schedule.Hours != null)
						{
							bool inSupposedTime = StoreHelper.TimeIsInSchedule(streetBlock.Schedule, now);
							bool noDeliveryTime = streetBlock.ScheduleIndicatesNoDelivery;

							if ((inSupposedTime && noDeliveryTime) || (!inSupposedTime && !noDeliveryTime))
							{
								store.IsOpen = false;
								store.ClosedOrClosing = true;
								store.RestrictedByReason = true;
								store.StoreStatus = streetBlock.Description;
							}
						}
						else
						{
							store.IsOpen = false;
							store.ClosedOrClosing = true;
							store.ClosedByReason = true;
							store.StoreStatus = streetBlock.Description;
						}
					}
				}
			}
		}

		/// <summary>
		/// Checks run in priority order: a disabled order type, then offline, then today's holiday,
		/// then closing within the hour, then the open-hours description. Each of the first four
		/// returns once it sets a status.
		/// </summary>
		static void SetDivisionSwitchAndHolidays(StoreItemData store, DateTime now, OrderType selectedOrderType)
		{
			if ((selectedOrderType == OrderType.Delivery && !store.Delivery) || (selectedOrderType == OrderType.Pickup && !store.Pickup)
				|| selectedOrderType == OrderType.DineIn && !store.DineIn)
			{
				store.StoreStatus = selectedOrderType switch
				{
					OrderType.Pickup => store.PickupReason,
					OrderType.Delivery => store.DeliveryReason,
					_ => store.DineInReason
				};

				if (string.IsNullOrEmpty(store.StoreStatus))
				{
					store.StoreStatus = "Temporarily Closed";
				}

				store.ClosedByReason = true;
				store.RestrictedByReason = true;
				store.IsOpen = false;

				return;
			}

			if (store.ShowingOffline)
			{
				store.StoreStatus = "Temporarily Closed";
				store.ClosedByReason = true;
				store.RestrictedByReason = true;
				store.IsOpen = false;

				return;
			}

			StoreHolidayScheduleData restriction = null;

			if (store.HolidaySchedulesData != null & store.HolidaySchedulesData.Count > 0)
			{
				restriction = store.HolidaySchedulesData.FirstOrDefault(x => x.Day == now.Day && x.Month == now.Month);
			}

			if (restriction != null)
			{
				// The holiday window is placed on today's date; an end before its start crosses
				// midnight. For example, 20:00 to 02:00 runs from today 20:00 to tomorrow 02:00.
				DateTime restrictionStartTime = now.Date + restriction.StartTime;
				DateTime restrictionEndTime = now.Date + restriction.EndTime;

				if (restrictionEndTime < restrictionStartTime)
				{
					restrictionEndTime = restrictionEndTime.AddDays(1);
				}

				if (store.TodayPeriods == null || !store.TodayPeriods.Any())
				{
					return;
				}

				var firstPeriod = store.TodayPeriods.FirstOrDefault();
				var lastPeriod = store.TodayPeriods.LastOrDefault();

				// Closing moment of today's last period, moved to the next day when that period is
				// overnight.
				DateTime storeTimeClose = now.Date;

				if (lastPeriod.OpensAt > lastPeriod.ClosesAt)
				{
					storeTimeClose = storeTimeClose.AddDays(1);
				}

				storeTimeClose += lastPeriod.ClosesAt;

				// Holiday starting no later than the first opening and ending after the last close
				// covers the whole trading day.
				if (restrictionStartTime.TimeOfDay <= firstPeriod.OpensAt && restrictionEndTime >= storeTimeClose)
				{
					store.StoreStatus = "Closed for Holiday";
					store.IsOpen = false;
					store.ClosedOrClosing = true;
					store.ClosedByHoliday = true;

					return;
				}
				else if (restrictionEndTime.TimeOfDay > firstPeriod.OpensAt && now < restrictionEndTime
					&& (now >= restrictionStartTime || restrictionStartTime.TimeOfDay <= firstPeriod.OpensAt))
				{
					bool any = store.TodayPeriods.Any(x => x.OpensAt <= restriction.EndTime && (x.CloseNextDay || x.ClosesAt > restriction.EndTime));
					var nextOpenPeriod = store.TodayPeriods.FirstOrDefault(x => x.OpensAt >= restriction.EndTime);

					if (!any && nextOpenPeriod == null)
					{
						store.StoreStatus = "Closed for Holiday";
						store.IsOpen = false;
						store.ClosedOrClosing = true;
						store.ClosedByHoliday = true;
					}
					else
					{
						var timeSpanOpen = any ? restriction.EndTime : nextOpenPeriod.OpensAt;

						store.StoreStatus = "Opens at " + timeSpanOpen.ToFormat();
						store.IsOpen = false;
						store.ClosedOrClosing = true;
						store.ClosedByHoliday = true;
					}

					return;
				}
				else if (restrictionStartTime.TimeOfDay > firstPeriod.OpensAt)
				{
					if (store.IsOpen && now < restrictionStartTime)
					{
						bool any = store.TodayPeriods.Any(x => x.OpensAt <= restriction.StartTime && (x.CloseNextDay || x.ClosesAt > restriction.StartTime));
						var nextClosePeriod = store.TodayPeriods.FirstOrDefault(x => x.ClosesAt <= restriction.StartTime);

						if (!any && nextClosePeriod == null)
						{
							store.StoreStatus = "Closed for Holiday";
							store.IsOpen = false;
							store.ClosedOrClosing = true;
							store.ClosedByHoliday = true;
						}
						else
						{
							var timeSpanClose = any ? restriction.StartTime : nextClosePeriod.ClosesAt;

							store.StoreStatus = "Open today until " + timeSpanClose.ToFormat();
						}

						return;
					}
					else if (store.IsOpen && now < restrictionEndTime)
					{
						store.StoreStatus = "Closed for Holiday";
						store.IsOpen = false;
						store.ClosedOrClosing = true;
						store.ClosedByHoliday = true;
						return;
					}
				}
			}

			// Closing soon means within one hour. For example, with NextClose at 22:00, a time of
			// 21:15 qualifies because 22:15 is at or after 22:00.
			if (store.NextClose != default(DateTime) && now.AddHours(1) >= store.NextClose)
			{
				if (store.OpenTodayAgain)
				{
					store.StoreStatus = "Closing soon (reopens at " + store.OpensAt + ")";
				}
				else if (store.OpenTomorrow)
				{
					store.StoreStatus = "Closing soon (reopens tomorrow at " + store.OpensAt + ")";
				}
				else
				{
					store.StoreStatus = "Closing soon (reopens " + store.NextOpenDay + " at " + store.OpensAt + ")";
				}
				store.ClosedOrClosing = true;
				return;
			}
			else if (store.IsOpen && store.Schedule[(int)now.DayOfWeek].Count > 0)
			{
				string openTime = store.Schedule[(int)now.DayOfWeek].First().OpensAt.ToFormat();
				string closeTime = store.Schedule[(int)now.DayOfWeek].Last().ClosesAt.ToFormat();
				// Uses the first period's opening and the last period's closing, for example
				// "Delivery: 9 AM - 10 PM ", plus any gaps stored in ClosedBetween.
				string scheduleDescription = $"{selectedOrderType}: {openTime} - {closeTime} ";

				if (!string.IsNullOrEmpty(store.ClosedBetween))
				{
					scheduleDescription += "(" + store.ClosedBetween + ")";
				}

				store.StoreStatus = scheduleDescription;
				store.ClosedOrClosing = false;
			}
		}

		static void SetClosedBetween(StoreItemData store, DateTime now)
		{
			string closedBetween = string.Empty;
			// The number of gaps is one less than the number of periods, so zero or one period
			// leaves the text empty. Periods 09:00 to 14:00 and 17:00 to 22:00 give "Closed
			// between: 2 PM and 5 PM". Periods are taken in list order.
			int scheduleCount = store.Schedule[(int)now.DayOfWeek].Count - 1;
			if (scheduleCount > 0)
			{
				closedBetween = "Closed between: ";
				for (int i = 0; i < scheduleCount; i++)
				{
					string close = store.Schedule[(int)now.DayOfWeek][i].ClosesAt.ToFormat();
					string open = store.Schedule[(int)now.DayOfWeek][i + 1].OpensAt.ToFormat();
					closedBetween = closedBetween + close + " and " + open + ", ";
				}

				// Drops the trailing ", " left by the last gap.
				closedBetween = closedBetween.Substring(0, closedBetween.Length - 2);
			}

			store.ClosedBetween = closedBetween;
		}

		static void SetTodayScheduleDescription(StoreItemData store, DateTime now)
		{
			// When the store is neither open nor reopening today, TodaySchedule keeps whatever it
			// held before.
			if (store.IsOpen || store.OpenTodayAgain)
			{
				string todaySchedule = string.Empty;
				foreach (PeriodData period in store.Schedule[(int)now.DayOfWeek])
				{
					TimeSpan periodOpensAt = period.OpensAt;
					TimeSpan periodClosesAt = period.ClosesAt;
					todaySchedule = todaySchedule + periodOpensAt.ToFormat() + " to " + periodClosesAt.ToFormat() + ", ";
				}

				if (todaySchedule.Length > 2)
				{
					todaySchedule = todaySchedule.Substring(0, todaySchedule.Length - 2);
				}

				store.TodaySchedule = todaySchedule;
			}
		}

		static void SetNextOpenAndClose(StoreItemData store, DateTime now)
		{
			int dayAhead = 0;
			int day = (int)now.DayOfWeek;
			string openAt = string.Empty;
			string closedAt = string.Empty;
			bool desideTime = false;

			do
			{
				// Today only considers periods that open at or after now; on later days the first
				// period is taken. The search covers today plus up to seven more days, so OpensAt
				// stays empty if no period is found in that range.
				var periodToday = desideTime
					? store.Schedule[day].FirstOrDefault() : store.Schedule[day].FirstOrDefault(x => x.OpensAt >= now.TimeOfDay);

				if (periodToday != null)
				{
					var periodDate = now.AddDays(dayAhead);
					var holiday = store.HolidaySchedulesData.FirstOrDefault(x => x.Day == periodDate.Day && x.Month == periodDate.Month);

					if (holiday != null)
					{
						var timeOpen = periodToday.OpensAt;
						var timeClose = periodToday.ClosesAt;

						// A period that starts at or after the holiday's start opens when the
						// holiday ends instead.
						if (timeOpen >= holiday.StartTime)
						{
							timeOpen = holiday.EndTime;
						}

						var periodTodayIsOverNight = periodToday.OpensAt > periodToday.ClosesAt;
						var periodTodayTimeClose = periodDate + periodToday.ClosesAt;

						if (periodTodayIsOverNight)
						{
							periodTodayTimeClose = periodTodayTimeClose.AddDays(1);
						}

						var holidayIsOverNight = holiday.StartTime > holiday.EndTime;
						var holidayTimeEnd = periodDate + holiday.EndTime;

						if (holidayIsOverNight)
						{
							holidayTimeEnd = holidayTimeEnd.AddDays(1);
						}

						// A period still running when the holiday ends shows the holiday end as
						// its closing time.
						if (periodTodayTimeClose >= holidayTimeEnd)
						{
							timeClose = holiday.EndTime;
						}

						openAt = timeOpen.ToFormat();
						closedAt = timeClose.ToFormat();
					}
					else
					{
						openAt = periodToday.OpensAt.ToFormat();
						closedAt = periodToday.ClosesAt.ToFormat();
					}
				}
				else
				{
					desideTime = true;
					day = day == (int)DayOfWeek.Saturday ? (int)DayOfWeek.Sunday : (int)(DayOfWeek)day + 1;
					dayAhead++;
				}
			}
			while (string.IsNullOrEmpty(openAt) && dayAhead <= 7);

			bool openTomorrow = dayAhead == 1;

			store.OpensAt = openAt;
			store.ClosesAt = closedAt;
			// True only when a period was found today. OpenTomorrow needs exactly one day skipped,
			// and NextOpenDay names the day where the search stopped.
			store.OpenTodayAgain = !desideTime;
			store.OpenTomorrow = openTomorrow;
			store.NextOpenDay = ((DayOfWeek)day).ToString();
		}

		/// <summary>
		/// QuoteTime.OrderType is compared as an int. Low 20 and high 30 give "20-30" with an
		/// interval, while equal quotes of 25 give "25". With no match, the previous estimate
		/// stays.
		/// </summary>
		public static void UpdateQuoteTime(this StoreItemData store, List<QuoteTime> quoteTimes, OrderType selectedOrderType)
		{
			QuoteTime currentQuote = quoteTimes.FirstOrDefault(x => x.OrderType == (int)selectedOrderType);
			if (currentQuote != null)
			{
				if (currentQuote.HighQuote != currentQuote.LowQuote)
				{
					store.EstimatedTime = string.Format("{0}-{1}", currentQuote.LowQuote, currentQuote.HighQuote);
					store.HasIntervalQuote = true;
				}
				else
				{
					store.EstimatedTime = string.Format("{0}", currentQuote.LowQuote);
					store.HasIntervalQuote = false;
				}
			}
		}
	}
}
