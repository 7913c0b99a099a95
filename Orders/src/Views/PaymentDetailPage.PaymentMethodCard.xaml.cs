/*
 * Builds in code the card shown for one payment method item. The card is a two-row grid placed by
 * the item's bound Row and Column, with an icon above a title. Tapping it runs the page
 * BindingContext's AddPaymentMethodCommand with the item as parameter. Fonts and colours are
 * looked up in page resources, then application resources, and font sizes follow the device idiom.
 */
using UXDivers.Grial;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentDetailPage : ContentPageBase
    {
        #region Methods
        private View CreatePaymentMethodCard()
        {
            // Star rows split the 96 height 3:2, giving the icon row about 57.6 and the title row
            // about 38.4.
            var card = new CardView
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(3, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(2, GridUnitType.Star) }
                },
                RowSpacing = 0,
                HeightRequest = 96
            };
            card.SetBinding(Grid.ColumnProperty, "Column");
            card.SetBinding(Grid.RowProperty, "Row");

            var tap = new TapGestureRecognizer();
            // The source is the page because the card's own BindingContext is the item, which does
            // not hold the command.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.AddPaymentMethodCommand", source: this));
            // A path of "." passes the whole bound item.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            card.GestureRecognizers.Add(tap);

            var iconLabel = new Label
            {
                FontFamily = (string)FindStaticResource("IconsFontFamily"),
                TextColor = (Color)FindStaticResource("AccentColor"),
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Center
            };
            iconLabel.SetBinding(Label.TextProperty, "Icon");
            SetIdiomFontSize(iconLabel, 42, 50);
            card.Children.Add(iconLabel);

            var titleLabel = new Label
            {
                FontFamily = (string)FindStaticResource("AppBoldFontFamily"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(titleLabel, 1);
            titleLabel.SetBinding(Label.TextProperty, "Title");
            SetIdiomFontSize(titleLabel, 14, 16);
            card.Children.Add(titleLabel);

            return card;
        }

        private object FindStaticResource(string key)
        {
            // The page may have no Resources dictionary, so it is null-checked before lookup.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            // A key missing here too makes the indexer throw.
            return Application.Current.Resources[key];
        }

        private static void SetIdiomFontSize(Label label, double phone, double tablet)
        {
            // Idioms other than phone and tablet keep the default font size.
            if (Device.Idiom == TargetIdiom.Phone)
                label.FontSize = phone;
            else if (Device.Idiom == TargetIdiom.Tablet)
                label.FontSize = tablet;
        }
        #endregion
    }
}
