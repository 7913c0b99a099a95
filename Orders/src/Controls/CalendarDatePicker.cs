using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Orders
{
    /// <summary>
    /// A popup listing the days from the minimum to the maximum date; blackout days are shown
    /// disabled and the current day in bold. Picking a day, or closing, pops it.
    /// </summary>
    public class CalendarDatePicker : PopupPage
    {
        private readonly TaskCompletionSource<(bool Success, DateTime Date)> _tsc =
            new TaskCompletionSource<(bool Success, DateTime Date)>();

        public CalendarDatePicker()
        {
            SetDynamicResource(StyleProperty, "TranslucidPopupPagesStyle");
        }

        /// <summary>
        /// Completes with Success false when the popup is closed without a choice. Each dialog
        /// answers once.
        /// </summary>
        public Task<(bool Success, DateTime Date)> SelectDate(DateTime minimumDate, DateTime maximumDate, DateTime currentDate, List<DateTime> blackoutDates)
        {
            var days = new StackLayout { Spacing = 0 };
            for (var day = minimumDate.Date; day <= maximumDate.Date; day = day.AddDays(1))
            {
                var date = day;
                var button = new Button
                {
                    Text = date.ToString("ddd, MMM d"),
                    BackgroundColor = Color.Transparent,
                    FontAttributes = date == currentDate.Date ? FontAttributes.Bold : FontAttributes.None,
                    IsEnabled = blackoutDates == null || !blackoutDates.Any(x => x.Date == date)
                };
                button.Clicked += (s, e) => Close(true, date);
                days.Children.Add(button);
            }

            var cancel = new Button { Text = "Cancel" };
            cancel.Clicked += (s, e) => Close(false, currentDate);

            Content = DialogLayout.Create("Select Date", new ScrollView { Content = days, HeightRequest = 360 }, cancel);
            PopupNavigation.Instance.PushAsync(this);

            return _tsc.Task;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _tsc.TrySetResult((false, default));
        }

        private void Close(bool success, DateTime date)
        {
            _tsc.TrySetResult((success, date));
            PopupNavigation.Instance.RemovePageAsync(this);
        }
    }
}
