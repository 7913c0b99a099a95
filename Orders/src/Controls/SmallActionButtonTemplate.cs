/*
 * Builds a rounded frame holding a 30-point icon label over a bold 14-point text. The label, text
 * and tap command all bind to this control's own Icon, Text and Command properties rather than to
 * the BindingContext. The tap recognizer sits on the whole view, so a tap anywhere on the tile
 * runs Command, with no parameter.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Orders.Views
{
    /// <summary>
    /// A small order-type tile: an icon above a text; a tap runs Command.
    /// </summary>
    public class SmallActionButtonTemplate : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text),
            typeof(string), typeof(SmallActionButtonTemplate), null);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon),
            typeof(string), typeof(SmallActionButtonTemplate), null);

        public string Icon
        {
            get { return (string)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command),
            typeof(ICommand), typeof(SmallActionButtonTemplate), null);

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public SmallActionButtonTemplate()
        {
            var icon = IconLabel.Create(30);
            icon.HorizontalOptions = LayoutOptions.Center;
            icon.SetBinding(Label.TextProperty, new Binding(nameof(Icon), source: this));

            var text = new Label { FontSize = 14, HorizontalOptions = LayoutOptions.Center };
            text.SetDynamicResource(Label.FontFamilyProperty, "AppBoldFontFamily");
            text.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));

            var tap = new TapGestureRecognizer();
            // No CommandParameter is set, so Command receives null; while Command is null a tap
            // does nothing.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(Command), source: this));
            // Added to the ContentView itself rather than the frame, so the whole tile, padding
            // included, responds.
            GestureRecognizers.Add(tap);

            Content = new Frame
            {
                Padding = new Thickness(8, 12),
                CornerRadius = 8,
                Content = new StackLayout { Spacing = 4, Children = { icon, text } }
            };
        }
    }
}
