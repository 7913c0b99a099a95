/*
 * Wraps a Badge that starts hidden; the BadgeText change callback copies the new text into it and
 * switches its visibility, so the badge appears only for non-empty text.
 */
using Xamarin.Forms;

namespace Orders
{
    /// <summary>
    /// The badge on a menu or deal card (such as "NEW"); nothing shows while BadgeText is empty.
    /// </summary>
    public class ItemBadge : ContentView
    {
        public static readonly BindableProperty BadgeTextProperty = BindableProperty.Create(nameof(BadgeText),
            typeof(string), typeof(ItemBadge), null, propertyChanged: OnBadgeTextChanged);

        public string BadgeText
        {
            get { return (string)GetValue(BadgeTextProperty); }
            set { SetValue(BadgeTextProperty, value); }
        }

        private readonly Badge _badge;

        public ItemBadge()
        {
            // Hidden from the start because the callback runs only on a change, and the default
            // null BadgeText never fires it.
            _badge = new Badge { IsVisible = false, TextColor = Color.White, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Start };
            _badge.SetDynamicResource(VisualElement.BackgroundColorProperty, "AccentColor");
            Content = _badge;
        }

        private static void OnBadgeTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var itemBadge = (ItemBadge)bindable;
            itemBadge._badge.Text = (string)newValue;
            // Both null and "" hide the badge.
            itemBadge._badge.IsVisible = !string.IsNullOrEmpty((string)newValue);
        }
    }
}
