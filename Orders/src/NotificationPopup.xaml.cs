/*
 * Shows a notification popup with a title, message and notification type, held in bindable
 * properties that the XAML layout can bind to. The constructor sets all three and pins the content
 * to the top of the page, and a close handler or an upward swipe dismisses it through the popup
 * navigation stack.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationPopup : PopupPage
    {
        public string Message 
        { 
            get => (string) GetValue(MessageProperty); 
            set => SetValue(MessageProperty, value); 
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public NotificationType Type 
        { 
            get => (NotificationType)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        public static readonly BindableProperty MessageProperty = BindableProperty.Create(nameof(Message), typeof(string), typeof(NotificationPopup), string.Empty, BindingMode.OneWay);
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(NotificationPopup), string.Empty, BindingMode.OneWay);
        public static readonly BindableProperty TypeProperty = BindableProperty.Create(nameof(Type), typeof(NotificationType), typeof(NotificationPopup), NotificationType.Success, BindingMode.OneWay);

        /// <summary>
        /// Omitted title or message arguments pass null, which replaces the empty-string defaults
        /// of the bindable properties.
        /// </summary>
        public NotificationPopup(string title = null, string message = null, NotificationType type = NotificationType.Success)
        {
            InitializeComponent();

            Title = title;
            Message = message;
            Type = type;

            Content.VerticalOptions = LayoutOptions.Start;
        }

        void OnClose(object sender, EventArgs e)
        {
            // Pops the topmost popup with animation; the task is not awaited, so the handler
            // returns before the animation ends.
            PopupNavigation.Instance.PopAsync(true);
        }

        void OnSwiped(object sender, SwipedEventArgs e)
        {
            switch (e.Direction)
            {
                // Only an upward swipe dismisses; left and right swipes are ignored, and down has
                // no case.
                case SwipeDirection.Right:
                case SwipeDirection.Left:
                    break;
                case SwipeDirection.Up:
                    PopupNavigation.Instance.PopAsync(true);
                    break;
            }
        }
    }
}
