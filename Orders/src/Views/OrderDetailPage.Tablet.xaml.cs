/*
 * Builds the tablet order detail page's data templates in code. One template wraps each order item
 * in an OrderDetailItemTemplate whose remove and edit commands bind to the page's view model. The
 * other draws each tag as a rounded pill with an icon glyph and the tag text. GetStaticResource
 * supplies the colors and font family for the tag template.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderDetailPageTablet : ContentPageBase
    {
        private DataTemplate CreateOrderItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var itemTemplate = new OrderDetailItemTemplate();
                // Using the page as the binding source makes the path reach the page's view model,
                // not the item's own binding context.
                itemTemplate.SetBinding(OrderDetailItemTemplate.RemoveItemCommandProperty, new Binding("BindingContext.RemoveItemCommand", source: this));

                var editTap = new TapGestureRecognizer();
                editTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.EditItemCommand", source: this));
                // Binding "." passes the tapped item itself as the command parameter, so the edit
                // command knows which item to edit.
                editTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                itemTemplate.GestureRecognizers.Add(editTap);

                return itemTemplate;
            });
        }

        private DataTemplate CreateTagTemplate()
        {
            return new DataTemplate(() =>
            {
                var iconLabel = new Label
                {
                    Text = "\uE974",
                    TextColor = GetStaticResource<Color>("BaseLightTextColor"),
                    FontSize = 24d,
                    FontFamily = GetStaticResource<string>("IconsFontFamily"),
                    VerticalOptions = LayoutOptions.Center,
                    TextTransform = TextTransform.Uppercase
                };

                var textLabel = new Label
                {
                    TextColor = GetStaticResource<Color>("BaseLightTextColor"),
                    VerticalOptions = LayoutOptions.Center,
                    TranslationY = 1d
                };
                // The whole item is bound as the label text.
                textLabel.SetBinding(Label.TextProperty, new Binding("."));

                var stack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 6d
                };
                stack.Children.Add(iconLabel);
                stack.Children.Add(textLabel);

                return new Frame
                {
                    BackgroundColor = Color.FromRgb(245, 245, 245),
                    Padding = new Thickness(18d, 6d),
                    CornerRadius = 17f,
                    HorizontalOptions = LayoutOptions.Start,
                    BorderColor = Color.Transparent,
                    HasShadow = false,
                    Content = stack
                };
            });
        }

        private T GetStaticResource<T>(string key)
        {
            // The page's own resources take precedence. The cast throws if the stored value is not
            // a T.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (T)value;
            // This is the fallback to application-wide resources when the page does not define the
            // key.
            return (T)Application.Current.Resources[key];
        }
    }
}
