/*
 * Provides the shared shell of the form fields: a StackLayout whose first child is a small title
 * label. The views that subclasses pass to SetField follow it, in call order. OnTitleChanged
 * copies each new Title into the label and shows or hides it. Placeholder is only stored here, for
 * subclasses to bind.
 */
using Xamarin.Forms;

namespace Orders
{
    /// <summary>
    /// Base of the form fields: a title above the field view that a subclass places with
    /// SetField. The title line is hidden while Title is empty.
    /// </summary>
    public class CustomFieldBase : ContentView
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title),
            typeof(string), typeof(CustomFieldBase), null, propertyChanged: OnTitleChanged);

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder),
            typeof(string), typeof(CustomFieldBase), null);

        public string Placeholder
        {
            get { return (string)GetValue(PlaceholderProperty); }
            set { SetValue(PlaceholderProperty, value); }
        }

        /// <summary>
        /// The field is protected so that subclasses can reach and style the title label.
        /// </summary>
        protected readonly Label TitleLabel;
        private readonly StackLayout _layout;

        public CustomFieldBase()
        {
            TitleLabel = new Label { FontSize = 12, IsVisible = false };
            TitleLabel.SetDynamicResource(Label.TextColorProperty, "BaseLightTextColor");
            _layout = new StackLayout { Spacing = 2, Children = { TitleLabel } };
            Content = _layout;
        }

        /// <summary>
        /// Fields are appended, so the order of SetField calls is the order on screen, below the
        /// title.
        /// </summary>
        protected void SetField(View field)
        {
            _layout.Children.Add(field);
        }

        private static void OnTitleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var field = (CustomFieldBase)bindable;
            field.TitleLabel.Text = (string)newValue;
            // A null or empty title hides the label, and StackLayout leaves no space for hidden
            // children.
            field.TitleLabel.IsVisible = !string.IsNullOrEmpty((string)newValue);
        }
    }
}
