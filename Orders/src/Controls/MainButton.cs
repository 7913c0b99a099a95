/*
 * Composes a tappable card from an icon-font label and a bold text label. Both labels and the tap
 * recognizer bind to the control's own properties with the control as source, so the control needs
 * no property-changed callbacks. The card's border follows the AccentColor resource dynamically,
 * so replacing that resource restyles buttons already on screen.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Orders
{
    /// <summary>
    /// The big order-type button: an icon and a text on a rounded card; a tap runs Command.
    /// </summary>
    public class MainButton : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text),
            typeof(string), typeof(MainButton), null);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon),
            typeof(string), typeof(MainButton), null);

        public string Icon
        {
            get { return (string)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command),
            typeof(ICommand), typeof(MainButton), null);

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public MainButton()
        {
            // IconLabel.Create sets the icon font and vertical centering, so Icon is expected to
            // hold a glyph string of that font.
            var icon = IconLabel.Create(28);
            icon.SetBinding(Label.TextProperty, new Binding(nameof(Icon), source: this));

            var text = new Label { FontSize = 16, VerticalOptions = LayoutOptions.Center };
            text.SetDynamicResource(Label.FontFamilyProperty, "AppBoldFontFamily");
            text.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));

            // Center on the inner row keeps icon and text grouped in the middle of the card
            // instead of stretched across it; with HasShadow false the border is the card's only
            // outline.
            var card = new Frame
            {
                Padding = new Thickness(20, 0),
                CornerRadius = 8,
                HasShadow = false,
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 16,
                    HorizontalOptions = LayoutOptions.Center,
                    Children = { icon, text }
                }
            };
            card.SetDynamicResource(Frame.BorderColorProperty, "AccentColor");

            var tap = new TapGestureRecognizer();
            // Bound rather than assigned, so a Command bound after construction is still picked
            // up; no CommandParameter is bound, so the command runs with null.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(Command), source: this));
            GestureRecognizers.Add(tap);

            Content = card;
        }
    }
}
