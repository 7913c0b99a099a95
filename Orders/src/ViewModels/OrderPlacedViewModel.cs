/*
 * Drives the order confirmation page. It turns the order status passed in navigation into display
 * text, lets the user rate the order once, and routes to the welcome or menu pages. Each visit to
 * the page checks push notification permission, may prompt for it, and sends device and push
 * details to the server. Rating validity is recomputed whenever the rating or feedback changes. A
 * successful rating turns rating off and, after enough placed orders, may ask the platform store
 * for a review.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Orders.Api;
using Orders.Api.Data;
using Orders.Helpers;
using Orders.Services;
using Orders.Views;
using Shared;
using Prism.Events;
using Prism.Navigation;
using Xamarin.Forms;
using XamarinEssentials = Xamarin.Essentials;

namespace Orders.ViewModels
{
    public class OrderPlacedViewModel : ViewModelBase
    {
        private string _orderGuid;
        private OrderStatus _orderStatus;
        /// <summary>
        /// Set to true when an order status arrives and to false after a successful rating; while
        /// it is false, IsRateFormValid is false.
        /// </summary>
        private bool _canRate;
        private string _feedback;
        private int _rateValue;

        public OrderPlacedViewModel(INavigationService navigationService, IEventAggregator eventAggregator)
            : base(navigationService, eventAggregator, pageMessage: PageMessage.Confirmation)
        {
            CloseCommand = new XCommand(OnClose);
            RateCommand = new XCommand(OnRate);
            GoToMenuCommand = new XCommand(OnGoToMenu);
        }

        public ICommand CloseCommand { get; }
        public ICommand RateCommand { get; }
        public ICommand GoToMenuCommand { get; }

        public OrderStatus OrderStatus
        {
            get => _orderStatus;
            set => SetProperty(ref _orderStatus, value);
        }

        public bool CanRate
        {
            get => _canRate;
            set => SetProperty(ref _canRate, value);
        }

        public string Feedback
        {
            get => _feedback;
            set
            {
                SetProperty(ref _feedback, value);
                // IsRateFormValid depends on Feedback, so its change is raised here by hand;
                // SetProperty only notifies Feedback itself.
                RaisePropertyChanged(nameof(IsRateFormValid));
            }
        }

        public int RateValue
        {
            get => _rateValue;
            set
            {
                SetProperty(ref _rateValue, value);
                // RateValue also feeds IsRateFormValid, so the same extra notification is raised
                // here.
                RaisePropertyChanged(nameof(IsRateFormValid));
            }
        }

        /// <summary>
        /// A rating of 0 means none has been picked. Ratings of 3 and up need no feedback, while 1
        /// and 2 need non-empty feedback. For example, 2 with null feedback is invalid, 2 with
        /// "cold" is valid, and 4 with null is valid.
        /// </summary>
        public bool IsRateFormValid => CanRate && RateValue > 0 && (RateValue >= 3 || !string.IsNullOrEmpty(Feedback));

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // The notification service is resolved through the Xamarin.Forms DependencyService,
            // which returns the platform's implementation.
            var notificationServices = DependencyService.Get<INotificationServices>();
            var notificationStatus = await notificationServices.RegisteredForNotifications();
            // The prompt appears only when notifications are not authorized and the session flag
            // is still false. The flag is set before the dialog, so the prompt shows only once
            // even if it is dismissed. If the user declines, no settings are sent on this visit.
            if (notificationStatus != NotificationStatus.Authorized && !SessionServices.NotificationPermissionAsked)
            {
                SessionServices.NotificationPermissionAsked = true;

                var requestNotification = await new RequestPushNotificationDialog().RequestPushNotification();
                if (requestNotification)
                {
                    // The system authorization request runs only in the NotDetermined state; in
                    // any other non-authorized state the settings are sent without asking.
                    if (notificationStatus == NotificationStatus.NotDetermined)
                    {
                        await notificationServices.RequestAuthorizationForNotifications();
                    }
                    NotifyServerMobileSettings();
                }
            }
            else
            {
                NotifyServerMobileSettings();
            }
        }

        protected override void OnInitialize(INavigationParameters parameters)
        {
            // Without an OrderStatus parameter, OrderStatus stays null and CanRate stays false, so
            // rating is never enabled.
            if (parameters.TryGetValue("OrderStatus", out OrderStatusData orderStatus))
            {
                _orderGuid = orderStatus.OrderGuid;
                SetOrderStatus(orderStatus);
                CanRate = true;
            }
        }

        private void SetOrderStatus(OrderStatusData orderStatus)
        {
            var status = new OrderStatus();
            status.Email = orderStatus.Email;
            status.CashDue = orderStatus.CashDue;
            status.LocationName = orderStatus.LocationName;
            // Wraps the address in parentheses for display, so a value X is shown as "(X)".
            status.Address = $"({ orderStatus.Address })";
            // Phone is used when it is non-empty, and Mobile otherwise.
            status.Mobile = !string.IsNullOrEmpty(orderStatus.Phone) ? orderStatus.Phone : orderStatus.Mobile;
            if (orderStatus.OrderNumber.HasValue)
            {
                status.HasOrderNumber = true;
                status.OrderNumber = orderStatus.OrderNumber.Value.ToString();
            }

            // Any order type other than these three leaves EstimatedDescription null.
            switch ((OrderType)orderStatus.OrderTypeId)
            {
                case OrderType.Delivery:
                    status.EstimatedDescription = "ESTIMATED DELIVERY";
                    break;
                case OrderType.Pickup:
                    status.EstimatedDescription = "ESTIMATED PICKUP";
                    break;
                case OrderType.DineIn:
                    status.EstimatedDescription = "ESTIMATED TIME";
                    break;
            }

            // Timed orders, and orders without a quote time, show EstimatedOut as month
            // abbreviation, day, hour, minute and AM/PM. Other orders take their estimate from
            // QuoteTime instead.
            if (orderStatus.Timed || string.IsNullOrEmpty(orderStatus.QuoteTime))
            {
                if (orderStatus.EstimatedOut.HasValue)
                {
                    status.HasEstimatedOut = true;
                    status.EstimatedOut = orderStatus.EstimatedOut.Value.ToString("MMM dd h:mm tt");
                }
            }
            else
            {
                // QuoteTime must split into exactly two parts on ':', and the trimmed second part
                // is shown; for example, "Quote: 25" gives "25". With no colon or with several
                // colons, no estimate is set.
                var timeSplit = orderStatus.QuoteTime.Split(':');
                if (timeSplit.Length == 2)
                {
                    status.HasEstimatedOut = true;
                    status.EstimatedOut = timeSplit[1].Trim();
                }
            }

            // Status strings are matched exactly, including case. Any other value leaves Title and
            // Description null and Status at its default value.
            switch (orderStatus.Status)
            {
                case "voided":
                    status.Title = "Order Voided";
                    status.Description = "The order was voided";
                    status.Status = Status.Voided;
                    break;
                case "deleted":
                    status.Title = "Order Deleted";
                    status.Description = "The order was deleted";
                    status.Status = Status.Deleted;
                    break;
                case "closed":
                    status.Title = "Order Closed";
                    status.Description = "The order was closed";
                    status.Status = Status.Closed;
                    break;
                case "complete":
                    status.Title = "Order Completed";
                    status.Description = "The order was completed";
                    status.Status = Status.Completed;
                    break;
                case "ordering":
                    status.Title = "Order Preparing";
                    status.Description = "Your order it's being preparing";
                    status.Status = Status.Preparing;
                    break;
                case "away":
                    status.Title = "Order Away";
                    status.Description = "Your order is on the way";
                    status.Status = Status.OnYourWay;
                    break;
                case "delivered":
                    status.Title = "Order Delivered";
                    status.Description = "The order was delivered";
                    status.Status = Status.Delivered;
                    break;
                case "placed":
                    status.Title = "Order Placed";
                    status.Description = "You’ve successfully placed your order.\n\nWe sent your confirmation to this email address:";
                    status.Status = Status.Placed;
                    break;
            }

            OrderStatus = status;
        }

        private async Task OnClose()
        {
            if (IsUserSigned())
            {
                // A leading slash makes an absolute Prism URI, which replaces the navigation
                // stack. Signed-in users land on the logged-in welcome page inside the
                // master-detail root, and others on the plain welcome page.
                await NavigationService.NavigateAsync("/RootMasterDetailViewModel/NavigationPage/WelcomeLoggedViewModel");
            }
            else
            {
                await NavigationService.NavigateAsync("/NavigationPage/WelcomeViewModel");
            }
        }

        private async Task OnRate(object param)
        {
            // The command is ignored while the form is invalid, which includes every tap after a
            // successful rating has cleared CanRate.
            if (!IsRateFormValid)
            {
                return;
            }

            var ratingData = new RatingData
            {
                OrderGuid = _orderGuid,
                Rating = RateValue,
                UserGuid = StorageServices.UserGuid,
                Message = Feedback ?? string.Empty,
                ApplicationType = (int)ApplicationType.MobileOrder,
                Resolution = $"{XamarinEssentials.DeviceDisplay.MainDisplayInfo.Width}x{XamarinEssentials.DeviceDisplay.MainDisplayInfo.Height}"
            };

            var response = await ExecuteBlocking<RatingData, ResultMessageData>(OrderServices.RateApp, ratingData);
            // A successful response that carries a message is shown as an alert and leaves rating
            // enabled; a successful response without a message turns rating off.
            if (response != null && response.Succeeded && response.Result != null && !string.IsNullOrEmpty(response.Result.Message))
            {
                await DialogServices.DisplayAlertAsync(DefaultErrorTitle, response.Result.Message, DefaultErrorOkButton);
            }
            else if (response.Succeeded)
            {
                CanRate = false;

                // A review request needs a rating of at least 4 and a placed-order count of at
                // least 5. The count is reset first, so the next request waits until the count
                // reaches 5 again.
                if (ratingData.Rating >= 4 && StorageServices.CountPlacedOrders >= 5)
                {
                    StorageServices.CountPlacedOrders = 0;
                    await DependencyService.Get<IStoreReviewServices>().RequestReview(Configuration.TestMode);
                }
            }
        }

        private async Task OnGoToMenu()
        {
            await NavigationService.NavigateAsync("/RootMasterDetailViewModel/NavigationPage/NewStoreMenuViewModel");
        }

        private void NotifyServerMobileSettings()
        {
            #pragma warning disable CS0618 // El tipo o el miembro están obsoletos
            // The push user id and token are read from OneSignal's push subscription state, and
            // the obsolete-member warning is suppressed for these two lines only.
            var userId = OneSignalSDK.Xamarin.OneSignal.Default.PushSubscriptionState.userId;
            var pushToken = OneSignalSDK.Xamarin.OneSignal.Default.PushSubscriptionState.pushToken;
            #pragma warning restore CS0618 // El tipo o el miembro están obsoletos

            var body = new OnboardingMobileSettingsBody
            {
                UserGuid = StorageServices.UserGuid,
                DeviceUuid = StorageServices.DeviceId,
                DeviceModel = XamarinEssentials.DeviceInfo.Model,
                DevicePlatform = XamarinEssentials.DeviceInfo.Platform.ToString(),
                DeviceVersion = XamarinEssentials.DeviceInfo.VersionString,
                AppVersion = XamarinEssentials.VersionTracking.CurrentBuild,
                PushToken = pushToken,
                PushUserId = userId
            };

            try
            {
                // Registration runs through AsyncHelpers.RunSync. Any exception is passed to
                // CrashesHelper.TrackError and not rethrown, so the page carries on either way.
                AsyncHelpers.RunSync(OnboardingServices.RegisterMobileSettings, body);
            }
            catch (Exception ex)
            {
                CrashesHelper.TrackError(ex);
            }
        }
    }
}
