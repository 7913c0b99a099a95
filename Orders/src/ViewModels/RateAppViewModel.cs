/*
 * Backs a popup that submits a rating for the app tied to an order and reports completion through
 * a task completion source. Value starts at 5. Submit sends the rating through
 * OrderServices.RateApp together with the user id, the application type and the screen resolution.
 * A message in a successful response is shown as an alert and keeps the popup open. A successful
 * response without a message closes the popup and completes the task with true.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Orders.Api.Data;
using Shared;
using Rg.Plugins.Popup.Services;
using UXDivers.Grial;
using Xamarin.Forms;
using XamarinEssentials = Xamarin.Essentials;

namespace Orders.ViewModels
{
    public class RateAppViewModel : ViewModelBase
    {
        private readonly TaskCompletionSource<bool> _tsc;
        private readonly string _orderGuid;
        private int _value;

        public RateAppViewModel(TaskCompletionSource<bool> tsc, string orderGuid)
        {
            _tsc = tsc;
            _orderGuid = orderGuid;

            Value = 5;
            SubmitCommand = new XCommand(OnSubmit);
        }

        public ICommand SubmitCommand { get; }

        public int Value
        {
            get => _value;
            set => SetProperty(ref _value, value);
        }

        private async Task OnSubmit()
        {
            // Resolution is the main display's width and height joined by "x"; for example, 1080
            // and 2340 give "1080x2340". No message is sent with this rating.
            var ratingData = new RatingData
            {
                OrderGuid = _orderGuid,
                Rating = Value,
                UserGuid = StorageServices.UserGuid,
                ApplicationType = (int)ApplicationType.MobileOrder,
                Resolution = $"{XamarinEssentials.DeviceDisplay.MainDisplayInfo.Width}x{XamarinEssentials.DeviceDisplay.MainDisplayInfo.Height}"
            };

            var response = await ExecuteBlocking<RatingData, ResultMessageData>(OrderServices.RateApp, ratingData);
            if (response != null && response.Succeeded && response.Result != null && !string.IsNullOrEmpty(response.Result.Message))
            {
                await DialogServices.DisplayAlertAsync(DefaultErrorTitle, response.Result.Message, DefaultErrorOkButton);
            }
            else if (response.Succeeded)
            {
                PopupNavigation.Instance.PopAsync(true).Forget();
                // The task completes only on this path, so after a failed response the popup stays
                // open and the caller keeps waiting.
                _tsc.TrySetResult(true);
            }
        }
    }
}
