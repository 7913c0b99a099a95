using Xamarin.Forms;

namespace Orders
{
    /// <summary>
    /// The card shared by the app's code-built dialogs.
    /// </summary>
    internal static class DialogLayout
    {
        /// <summary>
        /// The dialog card: a bold title, the body and the buttons, centered on the page.
        /// </summary>
        internal static View Create(string title, View body, params View[] buttons)
        {
            var titleLabel = new Label { Text = title, FontSize = 17 };
            titleLabel.SetDynamicResource(Label.FontFamilyProperty, "AppBoldFontFamily");

            var layout = new StackLayout { Padding = new Thickness(30, 20), Spacing = 12, Children = { titleLabel, body } };
            foreach (var button in buttons)
            {
                layout.Children.Add(button);
            }

            var card = new Frame
            {
                Margin = new Thickness(24, 0),
                Padding = 0,
                CornerRadius = 13,
                VerticalOptions = LayoutOptions.Center,
                Content = layout
            };
            card.SetDynamicResource(VisualElement.BackgroundColorProperty, "BasePageColor");
            return card;
        }
    }
}
