/*
 * Builds the view for one option group in code. It shows a bound stack of the group's "Options",
 * then an expander holding "MoreOptions", whose header label switches between show-more and
 * show-less text. Both lists choose each item's control through the same template selector
 * resource, which is looked up first in the page's resources and then in the application's.
 */
using Xamarin.CommunityToolkit.Converters;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    public partial class CustomizerPage : ContentPageBase
    {
        private object LoadOptionGroupTemplate ()
        {
            var root = new StackLayout ();

            var optionsLayout = new StackLayout { Spacing = 0, StyleId = "parent" };
            optionsLayout.SetBinding (BindableLayout.ItemsSourceProperty, "Options");
            // If neither dictionary has the key, FindResource returns null and the selector is set
            // to null.
            optionsLayout.SetValue (BindableLayout.ItemTemplateSelectorProperty, FindResource ("ControlTemplateConverter"));
            root.Children.Add (optionsLayout);

            var moreOptions = new Expander { StyleId = "moreOptions" };
            // When the bound HasMoreOptions is false, the whole expander is hidden, header
            // included.
            moreOptions.SetBinding (VisualElement.IsVisibleProperty, "HasMoreOptions");

            var header = new StackLayout { Spacing = 0 };

            var toggleLabel = new Label
            {
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = (Color)FindResource ("AccentColor"),
                TranslationY = -2
            };
            // The label binds to the expander itself, not to the binding context, so its text
            // follows IsExpanded: true gives "Show less options" and false gives "Show more
            // options".
            toggleLabel.SetBinding (Label.TextProperty, new Binding (
                nameof (Expander.IsExpanded),
                source: moreOptions,
                converter: new BoolToObjectConverter
                {
                    TrueObject = "Show less options",
                    FalseObject = "Show more options"
                }));
            header.Children.Add (toggleLabel);

            // This one-unit grey line sits at the header's bottom, shifted down by one unit.
            var separator = new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = Color.FromRgb (245, 245, 245),
                VerticalOptions = LayoutOptions.End,
                TranslationY = 1
            };
            header.Children.Add (separator);

            moreOptions.Header = header;

            var moreOptionsLayout = new StackLayout { Spacing = 0 };
            moreOptionsLayout.SetBinding (BindableLayout.ItemsSourceProperty, "MoreOptions");
            moreOptionsLayout.SetValue (BindableLayout.ItemTemplateSelectorProperty, FindResource ("ControlTemplateConverter"));
            moreOptions.Content = moreOptionsLayout;

            root.Children.Add (moreOptions);

            return root;
        }

        private object FindResource (string key)
        {
            // Page resources are checked first, so a page key hides an application key of the same
            // name.
            if (Resources != null && Resources.TryGetValue (key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue (key, out value))
                return value;
            // A missing key gives null, not an exception, and unboxing that null for the
            // AccentColor cast to Color would throw.
            return null;
        }
    }
}
