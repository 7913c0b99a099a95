/*
 * Builds a header grid with the title above the description in the first column and a chevron
 * glyph spanning both rows in an auto-width second column. Title and Description reach the labels
 * through bindings with the control as source. InvalidSelection works through a change callback
 * that switches the description's dynamic color resource, so the color keeps following theme
 * changes in either state.
 */
using Xamarin.Forms;

namespace Orders.Views
{
    /// <summary>
    /// Header of an option group: its name, and under it the summary or the reason the group is
    /// invalid (red while InvalidSelection).
    /// </summary>
    public class OptionExpanderHeaderTemplate : ContentView
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title),
            typeof(string), typeof(OptionExpanderHeaderTemplate), null);

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static readonly BindableProperty DescriptionProperty = BindableProperty.Create(nameof(Description),
            typeof(string), typeof(OptionExpanderHeaderTemplate), null);

        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }

        public static readonly BindableProperty InvalidSelectionProperty = BindableProperty.Create(nameof(InvalidSelection),
            typeof(bool), typeof(OptionExpanderHeaderTemplate), false, propertyChanged: OnInvalidSelectionChanged);

        public bool InvalidSelection
        {
            get { return (bool)GetValue(InvalidSelectionProperty); }
            set { SetValue(InvalidSelectionProperty, value); }
        }

        /// <summary>
        /// Kept as a field because the InvalidSelection callback must recolor it after
        /// construction.
        /// </summary>
        private readonly Label _description;

        public OptionExpanderHeaderTemplate()
        {
            var title = new Label { FontSize = 18 };
            title.SetDynamicResource(Label.FontFamilyProperty, "AppBoldFontFamily");
            title.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));

            _description = new Label { FontSize = 13 };
            _description.SetDynamicResource(Label.TextColorProperty, "BaseLightTextColor");
            _description.SetBinding(Label.TextProperty, new Binding(nameof(Description), source: this));

            var chevron = new Label { Text = MobileOrderIconFont.ChevronDown, FontSize = 20, VerticalOptions = LayoutOptions.Center };
            chevron.SetDynamicResource(Label.FontFamilyProperty, "IconsFontFamily");
            // Column 1 is the Auto column, so the chevron takes only its own width and the
            // star-sized first column takes the rest.
            Grid.SetColumn(chevron, 1);
            Grid.SetRowSpan(chevron, 2);

            // The title stays at the default row 0 and column 0; only the description needs an
            // explicit row.
            _description.SetValue(Grid.RowProperty, 1);
            Content = new Grid
            {
                Padding = new Thickness(22, 12),
                RowSpacing = 2,
                ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition { Width = GridLength.Auto } },
                Children = { title, _description, chevron }
            };
        }

        private static void OnInvalidSelectionChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var header = (OptionExpanderHeaderTemplate)bindable;
            // InvalidSelection starts false without this callback running, so the constructor's
            // BaseLightTextColor is the initial color, and setting true then false restores it.
            header._description.SetDynamicResource(Label.TextColorProperty, (bool)newValue ? "ErrorColor" : "BaseLightTextColor");
        }
    }
}
