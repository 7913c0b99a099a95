using Xamarin.Forms;

namespace Orders.Views
{
    /// <summary>
    /// The cart page's line about the order: its type, where (store or delivery address) and
    /// when, with a Change button. Its view model is autowired (OrderScheduleSummaryViewModel):
    /// SelectedOrderType, Location, OrderTime, ChangeOrderTypeCommand.
    /// </summary>
    public class OrderScheduleSummary : ContentView
    {
        public OrderScheduleSummary()
        {
            var orderType = new Label();
            orderType.SetDynamicResource(Label.FontFamilyProperty, "AppBoldFontFamily");
            orderType.SetBinding(Label.TextProperty, "SelectedOrderType");

            var location = new Label { FontSize = 13 };
            location.SetDynamicResource(Label.TextColorProperty, "BaseLightTextColor");
            location.SetBinding(Label.TextProperty, "Location");

            var schedule = new Label { FontSize = 13 };
            schedule.SetBinding(Label.TextProperty, "OrderTime");

            var change = new Button { Text = "Change", BackgroundColor = Color.Transparent, VerticalOptions = LayoutOptions.Center };
            change.SetDynamicResource(Button.TextColorProperty, "AccentColor");
            change.SetBinding(Button.CommandProperty, "ChangeOrderTypeCommand");

            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(20, 12),
                Children =
                {
                    new StackLayout { Spacing = 2, HorizontalOptions = LayoutOptions.FillAndExpand, Children = { orderType, location, schedule } },
                    change
                }
            };
        }
    }
}
