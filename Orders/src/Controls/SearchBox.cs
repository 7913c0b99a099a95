/*
 * Holds both modes in one frame: a search icon, an Entry with a Clear button, and a full-width tap
 * button, and swaps their visibility when TapCommand is set or cleared. The entry's text is bound
 * two-way to SearchString. Its focus events drive IsActive, IsSearchFocused and the Desactived
 * event. The change callback of IsSearchFocused moves focus into the entry, so focus can start
 * either in the UI or in a bound view model. The Clear button's visibility is recomputed both when
 * the text changes and when the mode changes, because either one can hide it.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Orders.Views
{
    /// <summary>
    /// The search field. With a TapCommand it is a button that runs the command (the search
    /// happens elsewhere); otherwise it is an entry bound to SearchString with a clear button.
    /// IsActive is true while the entry has focus; losing it raises Desactived. Setting
    /// IsSearchFocused to true focuses the entry, and it follows the focus afterwards.
    /// </summary>
    public class SearchBox : ContentView
    {
        /// <summary>
        /// Two-way by default, so text typed in the entry flows back to the bound view model. Each
        /// change also recomputes whether Clear shows.
        /// </summary>
        public static readonly BindableProperty SearchStringProperty = BindableProperty.Create(nameof(SearchString),
            typeof(string), typeof(SearchBox), null, BindingMode.TwoWay, propertyChanged: OnSearchStringChanged);

        public string SearchString
        {
            get { return (string)GetValue(SearchStringProperty); }
            set { SetValue(SearchStringProperty, value); }
        }

        /// <summary>
        /// Two-way, because the entry's focus handlers write it back; a bound flag can both request
        /// focus and track the real focus.
        /// </summary>
        public static readonly BindableProperty IsSearchFocusedProperty = BindableProperty.Create(nameof(IsSearchFocused),
            typeof(bool), typeof(SearchBox), false, BindingMode.TwoWay, propertyChanged: OnIsSearchFocusedChanged);

        public bool IsSearchFocused
        {
            get { return (bool)GetValue(IsSearchFocusedProperty); }
            set { SetValue(IsSearchFocusedProperty, value); }
        }

        /// <summary>
        /// Defaults to true and feeds the frame's HasShadow.
        /// </summary>
        public static readonly BindableProperty UseShadowProperty = BindableProperty.Create(nameof(UseShadow),
            typeof(bool), typeof(SearchBox), true);

        public bool UseShadow
        {
            get { return (bool)GetValue(UseShadowProperty); }
            set { SetValue(UseShadowProperty, value); }
        }

        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder),
            typeof(string), typeof(SearchBox), "Search");

        public string Placeholder
        {
            get { return (string)GetValue(PlaceholderProperty); }
            set { SetValue(PlaceholderProperty, value); }
        }

        public static readonly BindableProperty TapCommandProperty = BindableProperty.Create(nameof(TapCommand),
            typeof(ICommand), typeof(SearchBox), null, propertyChanged: OnTapCommandChanged);

        public ICommand TapCommand
        {
            get { return (ICommand)GetValue(TapCommandProperty); }
            set { SetValue(TapCommandProperty, value); }
        }

        public static readonly BindableProperty WillFocusProperty = BindableProperty.Create(nameof(WillFocus),
            typeof(bool), typeof(SearchBox), false);

        /// <summary>
        /// Set by the page while it animates the box into place, for bindings to read.
        /// </summary>
        public bool WillFocus
        {
            get { return (bool)GetValue(WillFocusProperty); }
            set { SetValue(WillFocusProperty, value); }
        }

        /// <summary>
        /// The setter is private; within this class only the entry's focus handlers change it.
        /// </summary>
        public static readonly BindableProperty IsActiveProperty = BindableProperty.Create(nameof(IsActive),
            typeof(bool), typeof(SearchBox), false);

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            private set { SetValue(IsActiveProperty, value); }
        }

        /// <summary>
        /// Raised each time the entry loses focus, after IsActive and IsSearchFocused are already
        /// false.
        /// </summary>
        public event EventHandler Desactived;

        private readonly Entry _entry;
        private readonly Button _clearButton;
        private readonly Button _tapButton;

        public SearchBox()
        {
            var icon = new Label { Text = MobileOrderIconFont.Search, FontSize = 20, VerticalOptions = LayoutOptions.Center };
            icon.SetDynamicResource(Label.FontFamilyProperty, "IconsFontFamily");

            _entry = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand };
            // Two-way with this view as the source, so the entry text and SearchString stay in
            // step without any BindingContext.
            _entry.SetBinding(Entry.TextProperty, new Binding(nameof(SearchString), BindingMode.TwoWay, source: this));
            _entry.SetBinding(Entry.PlaceholderProperty, new Binding(nameof(Placeholder), source: this));
            _entry.Focused += OnEntryFocused;
            _entry.Unfocused += OnEntryUnfocused;

            _clearButton = new Button { Text = "Clear", IsVisible = false, BackgroundColor = Color.Transparent };
            // Setting SearchString empties the entry through the binding, and
            // OnSearchStringChanged then hides this button again.
            _clearButton.Clicked += (s, e) => SearchString = string.Empty;

            // Hidden until a TapCommand arrives, when OnTapCommandChanged swaps it with the entry.
            _tapButton = new Button { IsVisible = false, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Transparent };
            _tapButton.SetBinding(Button.TextProperty, new Binding(nameof(Placeholder), source: this));
            _tapButton.SetBinding(Button.CommandProperty, new Binding(nameof(TapCommand), source: this));

            var frame = new Frame
            {
                Padding = new Thickness(12, 0),
                CornerRadius = 4,
                HeightRequest = 48,
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { icon, _entry, _clearButton, _tapButton }
                }
            };
            frame.SetBinding(Frame.HasShadowProperty, new Binding(nameof(UseShadow), source: this));
            Content = frame;
        }

        private void OnEntryFocused(object sender, FocusEventArgs e)
        {
            IsActive = true;
            // Writing the flag back keeps a two-way binding in step. Its change callback then
            // finds the entry already focused and does not call Focus again.
            IsSearchFocused = true;
        }

        private void OnEntryUnfocused(object sender, FocusEventArgs e)
        {
            IsActive = false;
            IsSearchFocused = false;
            // Handlers run after both flags are false, so they read the unfocused state.
            Desactived?.Invoke(this, EventArgs.Empty);
        }

        private static void OnSearchStringChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var searchBox = (SearchBox)bindable;
            // Hidden in tap mode and for null or empty text. With no TapCommand, typing "a" shows
            // Clear and deleting it hides Clear again.
            searchBox._clearButton.IsVisible = searchBox.TapCommand == null && !string.IsNullOrEmpty((string)newValue);
        }

        private static void OnIsSearchFocusedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var searchBox = (SearchBox)bindable;
            // Only a change to true acts; setting false does not unfocus the entry. In tap mode
            // the entry is hidden, so no focus is requested.
            if ((bool)newValue && !searchBox._entry.IsFocused && searchBox.TapCommand == null)
            {
                searchBox._entry.Focus();
            }
        }

        private static void OnTapCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var searchBox = (SearchBox)bindable;
            // Any non-null command switches to tap mode; setting it back to null restores the
            // entry.
            var tapMode = newValue != null;
            searchBox._tapButton.IsVisible = tapMode;
            searchBox._entry.IsVisible = !tapMode;
            // Recomputed here because OnSearchStringChanged runs only when the text changes.
            searchBox._clearButton.IsVisible = !tapMode && !string.IsNullOrEmpty(searchBox.SearchString);
        }
    }
}
