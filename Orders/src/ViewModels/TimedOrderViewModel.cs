/*
 * Presents a popup for choosing a later date and time slot for an order, then hands the choice
 * back through a TaskCompletionSource. The constructor takes the allowed date range, the lead time
 * and the weekly schedule from the store data, then builds the slot list for the first date that
 * has any slots. Changing Date rebuilds the labeled slots from that weekday's periods and the
 * previous day's overnight periods, skipping past, holiday and street-block times. Picking a slot
 * label sets Time, and each Date or Time change recomputes CanSubmit. Submitting closes the popup
 * and completes the task with a TimedOrder, or with null when the store takes neither kind of
 * order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Orders.ViewModels;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using Shared;
using UXDivers.Grial;
using Xamarin.Forms;

namespace Orders.ViewModels
{
    public class TimedOrderViewModel : ViewModelBase
    {
        /// <summary>
        /// Completed by OnSubmit; the code awaiting its Task receives the chosen TimedOrder or
        /// null.
        /// </summary>
        private readonly TaskCompletionSource<TimedOrder> _tsc;
        private readonly StoreItemData _store;
        private readonly int _allowedDaysForPredates;
        /// <summary>
        /// Keyed by day-of-week number, 0 for Sunday through 6, as cast from DayOfWeek; a null list
        /// marks a closed day, which SetBlackoutDates turns into blackout dates.
        /// </summary>
        private readonly Dictionary<int, List<PeriodData>> _schedule;
        private readonly OrderType _orderType;
        /// <summary>
        /// Lead time in minutes for the chosen order type; it pushes back the earliest slot today
        /// and, unless AllowTimedOrdersAtOpen is set, the first slot of every period.
        /// </summary>
        private readonly int _quoteTime;
        private readonly bool _allowTimedOrdersAtOpen;

        private DateTime _date;
        private DateTime _minimumDate;
        private DateTime _maximumDate;
        private TimeSpan _time;
        private TimeSpan _minimumTime;
        private bool _datePickerOpen;
        private bool _timePickerOpen;
        private bool _canSubmit;
        private string _todaySchedule;
        private bool _openToday;
        private List<string> _times;
        /// <summary>
        /// One "open - close" string per period that yielded a slot, joined into TodaySchedule.
        /// </summary>
        private List<string> _availableSchedules;
        private string _selectedTime;
        private List<DateTime> _blackoutDates;
        /// <summary>
        /// Maps each slot label shown in Times to its start offset from midnight of Date; replaced
        /// on each BuildTimes.
        /// </summary>
        private Dictionary<string, TimeSpan> _dictionaryTimes;
        private string _timeText;
        private DateTime _storeTime;
        private DateTime _storeDate;
        private List<StoreHolidayScheduleData> _holidayRestrictions;
        private StoreAddressData _streetBlockRestrictions;
        private bool _allowPredateOrders;
        private bool _allowTimedOrders;
        private CultureInfo _cultureInfo;
        private string _description;
        private bool _isAcceptingPredateOrTimedOrders;

        public ICommand SubmitCommand { get; }

        public ICommand DatePickerCommand { get; }

        public ICommand TimePickerCommand { get; }

        public bool IsAcceptingPredateOrTimedOrders
        {
            get { return _isAcceptingPredateOrTimedOrders; }
            set { SetProperty(ref _isAcceptingPredateOrTimedOrders, value); }
        }

        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }

        /// <summary>
        /// Setting Date checks the current Time against the new weekday, then rebuilds the slot
        /// list; BuildTimes can in turn move Date forward.
        /// </summary>
        public DateTime Date
        {
            get => _date;
            set
            {
                SetProperty(ref _date, value);
                ValidateDate();
                BuildTimes();
            }
        }

        public DateTime MinimumDate
        {
            get => _minimumDate;
            set => SetProperty(ref _minimumDate, value);
        }

        public DateTime MaximumDate
        {
            get => _maximumDate;
            set => SetProperty(ref _maximumDate, value);
        }

        public TimeSpan Time
        {
            get => _time;
            set
            {
                SetProperty(ref _time, value);
                ValidateDate();
            }
        }

        public string TimeText
        {
            get => _timeText;
            set => SetProperty(ref _timeText, value);
        }

        /// <summary>
        /// The value must be one of the labels in the current Times list; the dictionary lookup
        /// throws for any other string, including null.
        /// </summary>
        public string SelectedTime
        {
            get => _selectedTime;
            set
            {
                SetProperty(ref _selectedTime, value);
                Time = _dictionaryTimes[value];
                TimeText = value;
            }
        }

        public TimeSpan MinimumTime
        {
            get => _minimumTime;
            set => SetProperty(ref _minimumTime, value);
        }

        public bool DatePickerOpen
        {
            get => _datePickerOpen;
            set => SetProperty(ref _datePickerOpen, value);
        }

        public bool TimePickerOpen
        {
            get => _timePickerOpen;
            set => SetProperty(ref _timePickerOpen, value);
        }

        public string TodaySchedule
        {
            get => _todaySchedule;
            set => SetProperty(ref _todaySchedule, value);
        }

        public bool CanSubmit
        {
            get => _canSubmit;
            set => SetProperty(ref _canSubmit, value);
        }

        public bool OpenToday
        {
            get => _openToday;
            set => SetProperty(ref _openToday, value);
        }

        public List<string> Times
        {
            get => _times;
            set => SetProperty(ref _times, value);
        }

        public bool HasNoTimes { get; set; }

        /// <summary>
        /// Call order matters: ConfigureTimes fixes the date range and first date before
        /// SetBlackoutDates and SetDescription run, and SetDescription reads the TodaySchedule
        /// built from that date's slots.
        /// </summary>
        public TimedOrderViewModel(TaskCompletionSource<TimedOrder> tsc, StoreItemData store, OrderType orderType)
        {
            _tsc = tsc;
            _store = store;
            _allowedDaysForPredates = store.AllowedDaysForPredates;
            _schedule = store.Schedule;
            _orderType = orderType;
            // Dine-in and delivery use their own quote times; any other order type falls back to
            // the pickup quote, and a missing value becomes zero.
            _quoteTime = _orderType == OrderType.DineIn ? store.DineInQuoteTime.GetValueOrDefault() : _orderType == OrderType.Delivery ? store.DeliveryQuoteTime.GetValueOrDefault() : store.PickupQuoteTime.GetValueOrDefault();
            _allowTimedOrdersAtOpen = store.AllowTimedOrdersAtOpen;
            _availableSchedules = new List<string>();
            _holidayRestrictions = store.HolidaySchedulesData;
            _streetBlockRestrictions = store.DeliveryAddressStatus;
            _storeTime = store.StoreTime;
            _storeDate = _storeTime.Date;
            // Only delivery and pickup can allow predate or timed orders; for dine-in both flags
            // stay false, so the description reports neither.
            _allowPredateOrders = (_orderType == OrderType.Delivery && _store.AllowPredateDelivery) || (_orderType == OrderType.Pickup && _store.AllowPredatePickup);
            _allowTimedOrders = (_orderType == OrderType.Delivery && _store.AllowTimedDelivery) || (_orderType == OrderType.Pickup && _store.AllowTimedPickup);
            
            CreateCultureInfo();
            ConfigureTimes();
            SetBlackoutDates();
            
            TodaySchedule = string.Join(", ", _availableSchedules);
            SetDescription();
            
            SubmitCommand = new XCommand(OnSubmit);
            TimePickerCommand = new XCommand(OnTimePicker);
            DatePickerCommand = new XCommand(OnDatePicker);
        }

        private void CreateCultureInfo()
        {
            // en-US fixes the AM/PM text in the open-close strings.
            _cultureInfo = new CultureInfo("en-US");
        }

        /// <summary>
        /// Combines slots from yesterday's periods that run past midnight with slots from today's
        /// periods, both for the weekday of Date. If none survive, it moves MinimumDate and Date
        /// forward one day and tries again, until a date has slots or Date reaches MaximumDate,
        /// where it sets HasNoTimes.
        /// </summary>
        private void BuildTimes()
        {
            var dayOfWeek = (int)Date.DayOfWeek;
            var times = new Dictionary<string, TimeSpan>();
            var storeNow = _storeTime.AddMinutes(_quoteTime);

            // Earliest allowed start as an offset from the store's midnight: one minute past now
            // plus the quote, with seconds dropped. Example: store time 11:50 PM with a 30 minute
            // quote gives 12:20 AM the next day, so the offset is one day 0:21, later than any
            // slot that ends by midnight.
            TimeSpan timeOfDay = new TimeSpan((storeNow.Date - _storeDate).Days, storeNow.Hour, storeNow.Minute, 0).Add(TimeSpan.FromSeconds(60));
            var yesterday = dayOfWeek == 0 ? 6 : dayOfWeek - 1;
            var yesterdaysPeriods = _schedule[yesterday];
            var todaysPeriods = _schedule[dayOfWeek];
            _availableSchedules = new List<string>();

            if (yesterdaysPeriods != null)
            {
                foreach (var item in yesterdaysPeriods.Where(x => x.CloseNextDay))
                {
                    var opensAt = item.OpensAt;
                    // Overnight periods from the previous weekday close on the selected date
                    // itself, so their closing time is anchored to Date.
                    var closesAt = Date + item.ClosesAt;
                    AddTimes(times, opensAt, closesAt, timeOfDay, true);
                }
            }

            if (todaysPeriods != null)
            {
                foreach (var item in todaysPeriods)
                {
                    var opensAt = item.OpensAt;
                    // A period that closes the next day is cut at the following midnight here; its
                    // early-morning part shows on the next date's list through the yesterday loop.
                    var closesAt = item.CloseNextDay ? Date.AddDays(1) : Date + item.ClosesAt;
                    AddTimes(times, opensAt, closesAt, timeOfDay, false);
                }
            }

            TodaySchedule = string.Join(", ", _availableSchedules);
            _dictionaryTimes = times;
            Times = _dictionaryTimes.Keys.ToList();

            if(Times.Count == 0)
            {
                if (Date < MaximumDate)
                {
                    MinimumDate = MinimumDate.AddDays(1);
                    Date = Date.AddDays(1);
                    //recursivity
                    BuildTimes();
                }
                else
                {
                    HasNoTimes = true;
                }
            }
        }

        /// <summary>
        /// Walks from opensAt in steps of TimedOrderInterval minutes and adds a label for each slot
        /// that passes the past-time, holiday and street-block checks. It also records the period's
        /// first usable start with its closing time in _availableSchedules.
        /// </summary>
        private void AddTimes(Dictionary<string, TimeSpan> times, TimeSpan opensAt, DateTime closesAt, TimeSpan timeOfDay, bool isBeforeToday)
        {
            var endOfList = false;
            var interval = new TimeSpan();

            if (!_allowTimedOrdersAtOpen)
            {
                // Without orders at opening, the first slot starts one quote time after opening;
                // for example, an 11:00 opening with a 20 minute quote starts at 11:20.
                opensAt = opensAt + new TimeSpan(0, _quoteTime, 0);
            }

            if (isBeforeToday)
            {
                var limit = new TimeSpan(24, 0, 0);

                // For carried-over overnight periods the opening belongs to the previous day, so
                // slots on Date start at midnight; an opening kept only if the quote pushed it to
                // 24 hours or more.
                if (opensAt < limit)
                {
                    opensAt = new TimeSpan(0, 0, 0);
                }
            }

            var hasCreatedOne = false;

            while (!endOfList)
            {
                var time = opensAt + interval;

                // The past-time check applies only when Date is the store's current date or
                // earlier; later dates keep every slot.
                if ((Date.Date <= _storeDate) && timeOfDay > time)
                {
                    interval = interval.Add(new TimeSpan(0, _store.TimedOrderInterval, 0));
                    // Skipped slots still advance the step and use the same closing check as added
                    // ones.
                    if (Date + opensAt + interval + new TimeSpan(0, _store.TimedOrderInterval, 0) > closesAt)
                    {
                        endOfList = true;
                    }

                    continue;
                }

                var isInHolidayRestrictions = StoreHelper.IsInHolidayRestrictions(_holidayRestrictions, Date, time);

                if (isInHolidayRestrictions)
                {
                    interval = interval.Add(new TimeSpan(0, _store.TimedOrderInterval, 0));
                    if (Date + opensAt + interval + new TimeSpan(0, _store.TimedOrderInterval, 0) > closesAt)
                    {
                        endOfList = true;
                    }

                    continue;
                }

                var isInStreetBlockRestriction = IsInStreetBlockRestriction(Date, time);

                if (isInStreetBlockRestriction)
                {
                    interval = interval.Add(new TimeSpan(0, _store.TimedOrderInterval, 0));
                    if (Date + opensAt + interval + new TimeSpan(0, _store.TimedOrderInterval, 0) > closesAt)
                    {
                        endOfList = true;
                    }

                    continue;
                }

                if (!hasCreatedOne)
                {
                    // Whole hours drop the minutes, so 9:00 PM becomes "9 PM" while 9:30 PM stays
                    // "9:30 PM".
                    var open = (Date.Date + time).TimeOfDay.Minutes != 0 ? (Date.Date + time).ToString("h:mm tt", _cultureInfo) : (Date.Date + time).ToString("h tt", _cultureInfo);
                    var close = closesAt.TimeOfDay.Minutes != 0 ? closesAt.ToString("h:mm tt", _cultureInfo) : closesAt.ToString("h tt", _cultureInfo);
                    _availableSchedules.Add(open + " - " + close);
                    hasCreatedOne = true;
                }

                // The label is the slot's start and end, such as "5:15 PM - 5:30 PM";
                // Dictionary.Add throws if another period produces the same label.
                var value = string.Format("{0:h:mm tt} - {1:h:mm tt}", Date.Date + time, Date.Date + time + new TimeSpan(0, _store.TimedOrderInterval, 0));
                times.Add(value, time);
                interval = interval.Add(new TimeSpan(0, _store.TimedOrderInterval, 0));

                // Stops once the next slot would end after closing. Example: open 17:00, close
                // 18:00 and a 15 minute interval keep 17:00, 17:15, 17:30 and 17:45; after 17:45
                // the check gives 17:00 + 60 + 15 = 18:15, which is past 18:00.
                if (Date + opensAt + interval + new TimeSpan(0, _store.TimedOrderInterval, 0) > closesAt)
                {
                    endOfList = true;
                }
            }
        }

        /// <summary>
        /// True when any delivery-stopping restriction applies at date + time. Bad-weather
        /// restrictions count only while the store reports bad weather, extended-range ones are
        /// ignored while the store allows extended range, and one without schedule hours blocks
        /// every time.
        /// </summary>
        private bool IsInStreetBlockRestriction(DateTime date, TimeSpan time)
        {
            var result = false;

            if (_streetBlockRestrictions == null)
            {
                return false;
            }

            foreach (var restriction in _streetBlockRestrictions.StreetBlockStatuses ?? new List<StreetBlockStatus>())
            {
                if (!restriction.StopDelivery)
                {
                    continue;
                }
                if (restriction.BadWeatherStreet && !_store.HavingBadWeather)
                {
                    continue;
                }

                if (restriction.ExtendedDeliveryRange && _store.AllowingExtendedRange)
                {
                    continue;
                }

                if (restriction.Schedule == null || restriction.Schedule.Hours == null)
                {
                    result = true;
                    continue;
                }

                var isTimeInSchedule = StoreHelper.TimeIsInSchedule(restriction.Schedule, date + time);
                var isScheduleInverted = restriction.ScheduleIndicatesNoDelivery;

                // Normally the schedule lists delivery hours, so times outside it are blocked;
                // with ScheduleIndicatesNoDelivery the schedule lists blocked hours instead.
                if ((isTimeInSchedule && isScheduleInverted) || (!isTimeInSchedule && !isScheduleInverted))
                {
                    result = true;
                }
            }

            return result; 
        }

        /// <summary>
        /// The first date is today only when timed orders are allowed, and otherwise tomorrow. The
        /// last date is today plus AllowedDaysForPredates when predates are allowed; for example, 7
        /// predate days without timed orders gives tomorrow through a week from today.
        /// </summary>
        private void ConfigureTimes()
        {
            var canShowAlwaysOpen = _store.IsOpen || _store.OpenTodayAgain;
            OpenToday = canShowAlwaysOpen;
            MaximumDate = _allowPredateOrders ? _storeDate.AddDays(_store.AllowedDaysForPredates) : _storeDate;
            MinimumDate = _allowTimedOrders ? _storeDate : _storeDate.AddDays(1);
            // Assigning Date already runs BuildTimes, which may move MinimumDate and Date forward
            // before MinimumTime is computed.
            Date = MinimumDate;
            // The store's current time of day when starting today, else that weekday's first
            // opening, or midnight when that day is closed.
            MinimumTime = MinimumDate == _storeDate ? _storeTime.TimeOfDay : _schedule[(int)MinimumDate.DayOfWeek]?.FirstOrDefault()?.OpensAt ?? TimeSpan.Zero;
            BuildTimes();
        }

        /// <summary>
        /// Lists each closed weekday's dates from the store date on, in weekly steps up to
        /// AllowedDaysForPredates days ahead, for the calendar to disable. The do-while adds the
        /// first occurrence even when it lies beyond that range.
        /// </summary>
        private void SetBlackoutDates()
        {
            var dates = new List<DateTime>();

            foreach (KeyValuePair<int, List<PeriodData>> entry in _schedule)
            {
                if (entry.Value == null)
                {
                    // Example: a Wednesday store date with Sunday closed gives (0 - 3 + 7) % 7 =
                    // 4, so day 4 is added, then day 11 only if predates reach 11 days.
                    var nextDayIndex = DaysUntilNextDay(_storeDate, entry.Key);
                    do
                    {
                        var value = _storeDate.AddDays(nextDayIndex);
                        dates.Add(value);
                        nextDayIndex += 7;
                    }
                    while (nextDayIndex <= _allowedDaysForPredates);
                }
            }

            _blackoutDates = dates;
        }

        /// <summary>
        /// Days from start forward to the given weekday number; 0 when start is already that
        /// weekday.
        /// </summary>
        private int DaysUntilNextDay(DateTime start, int day)
        {
            return ((day - (int)start.DayOfWeek) + 7) % 7;
        }

        /// <summary>
        /// CanSubmit holds when the selected weekday has periods and Time falls in one of them, or
        /// in an overnight period from the previous day that closes at or after Time. A today
        /// period must open at or before Time and close at or after it, or close the next day. A
        /// closed weekday blocks submit even if yesterday's overnight period covers Time.
        /// </summary>
        private void ValidateDate()
        {
            var today = (int)Date.DayOfWeek;
            var yesterday = today == 0 ? 6 : today - 1;
            CanSubmit = _schedule[today] != null &&
                ((_schedule[today].Any(x => x.OpensAt <= Time && (x.CloseNextDay || x.ClosesAt >= Time)) ||
                (_schedule[yesterday] != null && _schedule[yesterday].Any(x => x.CloseNextDay && x.ClosesAt >= Time))));
        }

        private async Task OnDatePicker()
        {
            // The calendar gets the current date range and blackout dates; an unsuccessful pick
            // leaves Date unchanged.
            var result = await new CalendarDatePicker().SelectDate(MinimumDate, MaximumDate, Date, _blackoutDates);
            if (result.Success)
            {
                Date = result.Date;
            }

        }

        private async Task OnTimePicker()
        {
            // Passes the labels in Times and the current selection; a successful pick goes through
            // SelectedTime, which sets Time and TimeText.
            var result = await new TimeSelectorDialog().SelectTime(Times, SelectedTime);
            if (result.Success)
            {
                SelectedTime = result.Time;
            }
        }

        /// <summary>
        /// Picks the banner text from the two order flags; only the case with neither flag clears
        /// IsAcceptingPredateOrTimedOrders, which OnSubmit checks.
        /// </summary>
        private void SetDescription()
        {
            if (_allowPredateOrders && _allowTimedOrders)
            {
                Description = string.Concat("We are currently accepting timed orders for later today ", TodaySchedule, " or predate orders for another day.");
                IsAcceptingPredateOrTimedOrders = true;
            }
            else if (!_allowPredateOrders && _allowTimedOrders)
            {
                Description = "We are currently only accepting timed orders for today.";
                IsAcceptingPredateOrTimedOrders = true;
            }
            else if (_allowPredateOrders && !_allowTimedOrders)
            {
                // MinimumDate here is the first bookable date, tomorrow or later since timed
                // orders are off, shown as month/day without leading zeros.
                Description = string.Format("We are currently accepting immediate orders or predate from {0:M/d}.", MinimumDate);
                IsAcceptingPredateOrTimedOrders = true;
            }
            else
            {
                Description = "Not accepting timed or predate orders";
                IsAcceptingPredateOrTimedOrders = false;
            }
        }

        /// <summary>
        /// Completes the caller's task with the picked date, slot start and label, or with null
        /// when the store takes neither order kind; TrySetResult ignores any completion after the
        /// first.
        /// </summary>
        private void OnSubmit()
        {
            if (IsAcceptingPredateOrTimedOrders)
            {
                var result = new TimedOrder()
                {
                    Date = Date,
                    Time = Time,
                    TimeRange = TimeText
                };

                // The popup close is started without being awaited, so the result is set right
                // away.
                PopupNavigation.Instance.PopAsync().Forget();
                _tsc.TrySetResult(result);
            }
            else
            {
                _tsc.TrySetResult(null);
                PopupNavigation.Instance.PopAsync();
            }
        }
    }

    /// <summary>
    /// Result of the picker: the chosen date, the slot's start as a time of day, and the slot
    /// label.
    /// </summary>
    public class TimedOrder
    {
        public DateTime Date { get; set; }
        public TimeSpan Time { get; set; }
        public string TimeRange { get; set; }
    }
}
