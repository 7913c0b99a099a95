/*
 * Shows a fixed list of sample notifications seeded in the constructor, lets the user open one in
 * a popup, and clears the list after a confirmation. Clearing awaits a ClearNotificationsDialog
 * and, on a true answer, swaps in a new empty list. Showing pushes a NotificationPopup built from
 * the tapped item's title, message and type.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Orders.Views;
using Prism.Navigation;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Shared;
using Xamarin.Forms;

namespace Orders.ViewModels
{
    public class NotificationsViewModel : ViewModelBase
    {
        private List<Notification> _notifications;

        public NotificationsViewModel(INavigationService navigationService) : base(navigationService)
        {
            // Five hard-coded entries: the first two are unread (Viewed false) and the rest are
            // read. Assigning through the property raises the change for the bound list.
            Notifications = new List<Notification>
            {
                new Notification
                {
                    Title = "New Delivery Order in process",
                    Message = "Your order its been placed. Go to Order History on your menu to see more details.",
                    Type = NotificationType.Delivery,
                    Viewed = false,
                },
                new Notification
                {
                    Title = "New Pickup Order in process",
                    Message = "Your order its been placed. Go to Order History on your menu to see more details.",
                    Type = NotificationType.Pickup,
                    Viewed = false,
                },
                new Notification
                {
                    Title = "Meat Deluxe Pizza",
                    Message = "Sorry for the inconvenience but currently we do not have this item in our stock.",
                    Type = NotificationType.Warning,
                    Viewed = true,
                },
                new Notification
                {
                    Title = "Do you have mobile phonenumber?",
                    Message = "Please consider adding it to your order today and update your profile so we can call you.",
                    Type = NotificationType.Notification,
                    Viewed = true,
                },
                new Notification
                {
                    Title = "Password changed",
                    Message = "Your password has been successfully updated. For more information go to your profile.",
                    Type = NotificationType.Success,
                    Viewed = true,
                },
            };

            ClearNotificationsCommand = new XCommand(OnClearNotifications);
            ShowNotificationCommand = new XCommand(OnShowNotification);
        }

        public ICommand ClearNotificationsCommand { get; }
        public ICommand ShowNotificationCommand { get; }

        /// <summary>
        /// The list is a plain List, so the view only sees a change when the whole property is
        /// reassigned; adding or removing items in place raises nothing.
        /// </summary>
        public List<Notification> Notifications { get => _notifications; set => SetProperty(ref _notifications, value); }

        private async Task OnClearNotifications()
        {
            var clear = new ClearNotificationsDialog();
            // Waits for the user's answer; a false answer leaves the notifications as they are.
            var result = await clear.ClearNotifications();

            if (result)
            {
                // A new instance rather than clearing in place, so SetProperty sees a different
                // reference and raises the change.
                Notifications = new List<Notification>();
            }
        }

        private async Task OnShowNotification(object param)
        {
            // The command parameter is the tapped item; anything that is not a Notification is
            // ignored.
            if (param is Notification notification)
            {
                await PopupNavigation.Instance.PushAsync(
                    new NotificationPopup(notification.Title, notification.Message, notification.Type), animate: true);
            }
        }
    }

    /// <summary>
    /// Plain data holder with no change notification; Viewed marks whether the entry has been read,
    /// and Type is passed on to the popup.
    /// </summary>
    public class Notification
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public NotificationType Type { get; set; }
        public bool Viewed { get; set; }
    }
}
