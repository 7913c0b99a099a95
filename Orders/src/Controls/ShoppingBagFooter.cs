/*
 * Lays out a count label and a subtotal label on one row, above a styled proceed button. Count,
 * CartSubtotalPrice and ProceedOrderCommand bind to the inherited BindingContext, while the
 * button's caption binds to this view's Text. The page therefore supplies the data through its
 * view model and the caption through the control.
 */
using Xamarin.Forms;

namespace Orders.Views
{
    /// <summary>
    /// The bar under the bag: item count and subtotal of the cart page's view model (Count,
    /// CartSubtotalPrice) and a button with Text that runs its ProceedOrderCommand.
    /// </summary>
    public class ShoppingBagFooter : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text),
            typeof(string), typeof(ShoppingBagFooter), null);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public ShoppingBagFooter()
        {
            var count = new Label { VerticalOptions = LayoutOptions.Center };
            // Gives, for example, "3 items". The text is fixed, so a single item reads "1 items".
            count.SetBinding(Label.TextProperty, new Binding("Count", stringFormat: "{0} items"));

            var subtotal = new Label { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.EndAndExpand };
            subtotal.SetDynamicResource(Label.FontFamilyProperty, "AppBoldFontFamily");
            // Two decimals after a dollar sign, so 24 shows as $24.00 in a culture that uses a
            // period.
            subtotal.SetBinding(Label.TextProperty, new Binding("CartSubtotalPrice", stringFormat: "${0:F2}"));

            var proceed = new Button();
            // A dynamic resource follows later changes to the style in the resource dictionaries,
            // unlike a one-time lookup.
            proceed.SetDynamicResource(VisualElement.StyleProperty, "PrimaryActionButtonStyle");
            proceed.SetBinding(Button.TextProperty, new Binding(nameof(Text), source: this));
            // A plain path with no source, so the command comes from the inherited view model, not
            // from this control.
            proceed.SetBinding(Button.CommandProperty, "ProceedOrderCommand");

            Content = new StackLayout
            {
                Padding = new Thickness(20, 12),
                Spacing = 8,
                Children =
                {
                    new StackLayout { Orientation = StackOrientation.Horizontal, Children = { count, subtotal } },
                    proceed
                }
            };
            SetDynamicResource(BackgroundColorProperty, "BasePageColor");
        }
    }
}
