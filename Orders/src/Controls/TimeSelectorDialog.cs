using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Orders
{
    /// <summary>
    /// A popup listing the times to choose from, the selected one in bold. Picking a time, or
    /// closing, pops it.
    /// </summary>
    public class TimeSelectorDialog : PopupPage
    {
        private readonly TaskCompletionSource<(bool Success, string Time)> _tsc =
            new TaskCompletionSource<(bool Success, string Time)>();

        public TimeSelectorDialog()
        {
            SetDynamicResource(StyleProperty, "TranslucidPopupPagesStyle");
        }

        /// <summary>
        /// Completes with Success false when the popup is closed without a choice. Each dialog
        /// answers once.
        /// </summary>
        public Task<(bool Success, string Time)> SelectTime(List<string> times, string selectedTime)
        {
            var list = new StackLayout { Spacing = 0 };
            foreach (var time in times ?? new List<string>())
            {
                var button = new Button
                {
                    Text = time,
                    BackgroundColor = Color.Transparent,
                    FontAttributes = time == selectedTime ? FontAttributes.Bold : FontAttributes.None
                };
                button.Clicked += (s, e) => Close(true, time);
                list.Children.Add(button);
            }

            var cancel = new Button { Text = "Cancel" };
            cancel.Clicked += (s, e) => Close(false, selectedTime);

            Content = DialogLayout.Create("Select Time", new ScrollView { Content = list, HeightRequest = 360 }, cancel);
            PopupNavigation.Instance.PushAsync(this);

            return _tsc.Task;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _tsc.TrySetResult((false, null));
        }

        private void Close(bool success, string time)
        {
            _tsc.TrySetResult((success, time));
            PopupNavigation.Instance.RemovePageAsync(this);
        }
    }
}
