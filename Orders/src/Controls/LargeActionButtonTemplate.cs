/*
 * A tile whose inner labels, badge and tap recognizer are bound to the control's own bindable
 * properties, with the control itself as binding source, so values set or bound on the tile flow
 * straight into the children. None of the properties has a change callback; all updating goes
 * through these bindings. The badge's visibility follows HasBadge alone and does not depend on
 * whether BadgeText is empty.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Orders.Views
{
    /// <summary>
    /// A wide account tile: icon, text with a description under it, and a badge shown while
    /// HasBadge; a tap runs Command.
    /// </summary>
    public class LargeActionButtonTemplate : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text),
            typeof(string), typeof(LargeActionButtonTemplate), null);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly BindableProperty DescriptionProperty = BindableProperty.Create(nameof(Description),
            typeof(string), typeof(LargeActionButtonTemplate), null);

        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }

        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon),
            typeof(string), typeof(LargeActionButtonTemplate), null);

        public string Icon
        {
            get { return (string)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public static readonly BindableProperty BadgeTextProperty = BindableProperty.Create(nameof(BadgeText),
            typeof(string), typeof(LargeActionButtonTemplate), null);

        public string BadgeText
        {
            get { return (string)GetValue(BadgeTextProperty); }
            set { SetValue(BadgeTextProperty, value); }
        }

        public static readonly BindableProperty HasBadgeProperty = BindableProperty.Create(nameof(HasBadge),
            typeof(bool), typeof(LargeActionButtonTemplate), false);

        public bool HasBadge
        {
            get { return (bool)GetValue(HasBadgeProperty); }
            set { SetValue(HasBadgeProperty, value); }
        }

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command),
            typeof(ICommand), typeof(LargeActionButtonTemplate), null);

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public LargeActionButtonTemplate()
        {
            var icon = IconLabel.Create(32);
            // The source is this, not the BindingContext, so the tile's own properties drive the
            // children while the tile's BindingContext stays free for the page's view model to
            // bind those properties.
            icon.SetBinding(Label.TextProperty, new Binding(nameof(Icon), source: this));

            var text = new Label { FontSize = 16 };
            text.SetDynamicResource(Label.FontFamilyProperty, "AppBoldFontFamily");
            text.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));

            var description = new Label { FontSize = 12 };
            description.SetDynamicResource(Label.TextColorProperty, "BaseLightTextColor");
            description.SetBinding(Label.TextProperty, new Binding(nameof(Description), source: this));

            var badge = new Badge { VerticalOptions = LayoutOptions.Center };
            badge.SetDynamicResource(VisualElement.BackgroundColorProperty, "AccentColor");
            badge.SetBinding(Label.TextProperty, new Binding(nameof(BadgeText), source: this));
            // Visibility comes from HasBadge only: a badge with HasBadge true and no BadgeText
            // still shows, and BadgeText without HasBadge stays hidden.
            badge.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(HasBadge), source: this));

            // FillAndExpand makes the text column take the spare width, which keeps the icon at
            // the left and pushes the badge to the right edge.
            var texts = new StackLayout
            {
                Spacing = 2,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { text, description }
            };

            var tap = new TapGestureRecognizer();
            // The recognizer's command follows Command, so a command bound after construction is
            // still picked up; no CommandParameter is bound, so the command runs with a null
            // parameter, and with no command set a tap does nothing.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(Command), source: this));
            GestureRecognizers.Add(tap);

            // The padding of 20 applies only left and right; the height comes from the content or
            // from size requests made on the tile.
            Content = new Frame
            {
                Padding = new Thickness(20, 0),
                CornerRadius = 8,
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 16,
                    Children = { icon, texts, badge }
                }
            };
        }
    }
}
