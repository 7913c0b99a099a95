// Stand-in for UXDivers.Grial's TabControl: a strip of tab headers (each TabItem drawn by
// TabItemControlTemplate) and the selected tab's content. Tapping a header selects its tab;
// TabStripHeight -1 sizes the strip to its headers and 0 hides it.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace UXDivers.Grial
{
    public enum TabStripPlacement
    {
        Top,
        Bottom
    }

    [ContentProperty(nameof(TabItems))]
    public class TabControl : Grid
    {
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(TabControl), 0, BindingMode.TwoWay, propertyChanged: OnSelectedIndexChanged);
        public static readonly BindableProperty TabStripPlacementProperty = BindableProperty.Create(nameof(TabStripPlacement), typeof(TabStripPlacement), typeof(TabControl), TabStripPlacement.Top, propertyChanged: OnStripChanged);
        public static readonly BindableProperty TabStripHeightProperty = BindableProperty.Create(nameof(TabStripHeight), typeof(double), typeof(TabControl), -1d, propertyChanged: OnStripChanged);
        public static readonly BindableProperty TabStripBackgroundColorProperty = BindableProperty.Create(nameof(TabStripBackgroundColor), typeof(Color), typeof(TabControl), Color.Default, propertyChanged: OnStripChanged);
        public static readonly BindableProperty TabContentBackgroundColorProperty = BindableProperty.Create(nameof(TabContentBackgroundColor), typeof(Color), typeof(TabControl), Color.Default, propertyChanged: OnStripChanged);
        public static readonly BindableProperty TabStripStyleProperty = BindableProperty.Create(nameof(TabStripStyle), typeof(Style), typeof(TabControl), null, propertyChanged: OnStripChanged);
        public static readonly BindableProperty TabItemStyleProperty = BindableProperty.Create(nameof(TabItemStyle), typeof(Style), typeof(TabControl), null, propertyChanged: OnItemLookChanged);
        public static readonly BindableProperty TabItemControlTemplateProperty = BindableProperty.Create(nameof(TabItemControlTemplate), typeof(ControlTemplate), typeof(TabControl), null, propertyChanged: OnItemLookChanged);
        /// <summary>
        /// AnimateTransition is stored but never read in this stub, so tabs switch at once, unlike
        /// Grial, which animates the change when it is true.
        /// </summary>
        public static readonly BindableProperty AnimateTransitionProperty = BindableProperty.Create(nameof(AnimateTransition), typeof(bool), typeof(TabControl), true);

        readonly Grid strip = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
        readonly Grid content = new Grid();
        readonly List<ContentView> pages = new List<ContentView>();

        public TabControl()
        {
            RowSpacing = 0;
            RowDefinitions.Add(new RowDefinition());
            RowDefinitions.Add(new RowDefinition());
            Children.Add(strip);
            Children.Add(content);
            var items = new ObservableCollection<TabItem>();
            items.CollectionChanged += (sender, args) => BuildTabs();
            TabItems = items;
            ArrangeStrip();
        }

        public IList<TabItem> TabItems { get; }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public TabStripPlacement TabStripPlacement
        {
            get => (TabStripPlacement)GetValue(TabStripPlacementProperty);
            set => SetValue(TabStripPlacementProperty, value);
        }

        public double TabStripHeight
        {
            get => (double)GetValue(TabStripHeightProperty);
            set => SetValue(TabStripHeightProperty, value);
        }

        public Color TabStripBackgroundColor
        {
            get => (Color)GetValue(TabStripBackgroundColorProperty);
            set => SetValue(TabStripBackgroundColorProperty, value);
        }

        public Color TabContentBackgroundColor
        {
            get => (Color)GetValue(TabContentBackgroundColorProperty);
            set => SetValue(TabContentBackgroundColorProperty, value);
        }

        public Style TabStripStyle
        {
            get => (Style)GetValue(TabStripStyleProperty);
            set => SetValue(TabStripStyleProperty, value);
        }

        public Style TabItemStyle
        {
            get => (Style)GetValue(TabItemStyleProperty);
            set => SetValue(TabItemStyleProperty, value);
        }

        public ControlTemplate TabItemControlTemplate
        {
            get => (ControlTemplate)GetValue(TabItemControlTemplateProperty);
            set => SetValue(TabItemControlTemplateProperty, value);
        }

        public bool AnimateTransition
        {
            get => (bool)GetValue(AnimateTransitionProperty);
            set => SetValue(AnimateTransitionProperty, value);
        }

        internal void Select(TabItem item)
        {
            if (item.IsEnabled && TabItems.Contains(item))
                SelectedIndex = TabItems.IndexOf(item);
        }

        static void OnSelectedIndexChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((TabControl)bindable).ShowSelected();
        }

        static void OnStripChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((TabControl)bindable).ArrangeStrip();
        }

        static void OnItemLookChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((TabControl)bindable).ApplyItemLook();
        }

        /// <summary>
        /// One header column per tab in the strip, and one page per tab in the content area,
        /// showing the tab's Content.
        /// </summary>
        void BuildTabs()
        {
            strip.Children.Clear();
            strip.ColumnDefinitions.Clear();
            content.Children.Clear();
            pages.Clear();
            for (var i = 0; i < TabItems.Count; i++)
            {
                var item = TabItems[i];
                item.Owner = this;
                strip.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                SetColumn(item, i);
                strip.Children.Add(item);
                var page = new ContentView();
                page.SetBinding(ContentView.ContentProperty, new Binding(nameof(TabItem.Content), source: item));
                pages.Add(page);
                content.Children.Add(page);
            }
            ApplyItemLook();
            ShowSelected();
        }

        void ApplyItemLook()
        {
            foreach (var item in TabItems)
            {
                if (TabItemStyle != null)
                    item.Style = TabItemStyle;
                item.ControlTemplate = TabItemControlTemplate;
            }
        }

        void ShowSelected()
        {
            for (var i = 0; i < TabItems.Count; i++)
            {
                TabItems[i].IsSelected = i == SelectedIndex;
                pages[i].IsVisible = i == SelectedIndex;
            }
        }

        void ArrangeStrip()
        {
            var stripRow = TabStripPlacement == TabStripPlacement.Bottom ? 1 : 0;
            SetRow(strip, stripRow);
            SetRow(content, 1 - stripRow);
            RowDefinitions[stripRow].Height = TabStripHeight < 0 ? GridLength.Auto : new GridLength(TabStripHeight);
            RowDefinitions[1 - stripRow].Height = GridLength.Star;
            strip.IsVisible = TabStripHeight != 0;
            strip.Style = TabStripStyle;
            strip.BackgroundColor = TabStripBackgroundColor;
            content.BackgroundColor = TabContentBackgroundColor;
        }
    }

    /// <summary>
    /// A tab: its header is this view drawn by the TabControl's TabItemControlTemplate (which
    /// binds Text, IsSelected, CurrentTextColor...), its Content is shown while it is selected.
    /// </summary>
    [ContentProperty(nameof(Content))]
    public class TabItem : TemplatedView
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(TabItem), null);
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(TabItem), null);
        public static readonly BindableProperty BadgeTextProperty = BindableProperty.Create(nameof(BadgeText), typeof(string), typeof(TabItem), null);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(TabItem), 14d);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(TabItem), Color.Default, propertyChanged: OnLookChanged);
        public static readonly BindableProperty TextColorSelectedProperty = BindableProperty.Create(nameof(TextColorSelected), typeof(Color), typeof(TabItem), Color.Default, propertyChanged: OnLookChanged);
        public static readonly BindableProperty IconTextColorProperty = BindableProperty.Create(nameof(IconTextColor), typeof(Color), typeof(TabItem), Color.Default, propertyChanged: OnLookChanged);
        public static readonly BindableProperty IconTextColorSelectedProperty = BindableProperty.Create(nameof(IconTextColorSelected), typeof(Color), typeof(TabItem), Color.Default, propertyChanged: OnLookChanged);
        public static readonly BindableProperty IconTextFontFamilyProperty = BindableProperty.Create(nameof(IconTextFontFamily), typeof(string), typeof(TabItem), null);
        public static readonly BindableProperty IconTextFontSizeProperty = BindableProperty.Create(nameof(IconTextFontSize), typeof(double), typeof(TabItem), 14d);
        public static readonly BindableProperty BadgeTextColorProperty = BindableProperty.Create(nameof(BadgeTextColor), typeof(Color), typeof(TabItem), Color.Default);
        public static readonly BindableProperty BadgeBackgroundColorProperty = BindableProperty.Create(nameof(BadgeBackgroundColor), typeof(Color), typeof(TabItem), Color.Default);

        static readonly BindablePropertyKey IsSelectedPropertyKey = BindableProperty.CreateReadOnly(nameof(IsSelected), typeof(bool), typeof(TabItem), false, propertyChanged: OnLookChanged);
        static readonly BindablePropertyKey CurrentTextColorPropertyKey = BindableProperty.CreateReadOnly(nameof(CurrentTextColor), typeof(Color), typeof(TabItem), Color.Default);
        static readonly BindablePropertyKey CurrentIconTextColorPropertyKey = BindableProperty.CreateReadOnly(nameof(CurrentIconTextColor), typeof(Color), typeof(TabItem), Color.Default);
        static readonly BindablePropertyKey CurrentIconTextPropertyKey = BindableProperty.CreateReadOnly(nameof(CurrentIconText), typeof(string), typeof(TabItem), null);
        static readonly BindablePropertyKey CurrentIconImagePropertyKey = BindableProperty.CreateReadOnly(nameof(CurrentIconImage), typeof(ImageSource), typeof(TabItem), null);
        public static readonly BindableProperty IsSelectedProperty = IsSelectedPropertyKey.BindableProperty;
        public static readonly BindableProperty CurrentTextColorProperty = CurrentTextColorPropertyKey.BindableProperty;
        public static readonly BindableProperty CurrentIconTextColorProperty = CurrentIconTextColorPropertyKey.BindableProperty;
        public static readonly BindableProperty CurrentIconTextProperty = CurrentIconTextPropertyKey.BindableProperty;
        public static readonly BindableProperty CurrentIconImageProperty = CurrentIconImagePropertyKey.BindableProperty;

        public TabItem()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, args) => Owner?.Select(this);
            GestureRecognizers.Add(tap);
        }

        internal TabControl Owner { get; set; }

        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string BadgeText
        {
            get => (string)GetValue(BadgeTextProperty);
            set => SetValue(BadgeTextProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public Color TextColorSelected
        {
            get => (Color)GetValue(TextColorSelectedProperty);
            set => SetValue(TextColorSelectedProperty, value);
        }

        public Color IconTextColor
        {
            get => (Color)GetValue(IconTextColorProperty);
            set => SetValue(IconTextColorProperty, value);
        }

        public Color IconTextColorSelected
        {
            get => (Color)GetValue(IconTextColorSelectedProperty);
            set => SetValue(IconTextColorSelectedProperty, value);
        }

        public string IconTextFontFamily
        {
            get => (string)GetValue(IconTextFontFamilyProperty);
            set => SetValue(IconTextFontFamilyProperty, value);
        }

        public double IconTextFontSize
        {
            get => (double)GetValue(IconTextFontSizeProperty);
            set => SetValue(IconTextFontSizeProperty, value);
        }

        public Color BadgeTextColor
        {
            get => (Color)GetValue(BadgeTextColorProperty);
            set => SetValue(BadgeTextColorProperty, value);
        }

        public Color BadgeBackgroundColor
        {
            get => (Color)GetValue(BadgeBackgroundColorProperty);
            set => SetValue(BadgeBackgroundColorProperty, value);
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            internal set => SetValue(IsSelectedPropertyKey, value);
        }

        public Color CurrentTextColor => (Color)GetValue(CurrentTextColorProperty);

        public Color CurrentIconTextColor => (Color)GetValue(CurrentIconTextColorProperty);

        /// <summary>
        /// Tabs in this app have no icon, so the icon text and image stay null.
        /// </summary>
        public string CurrentIconText => (string)GetValue(CurrentIconTextProperty);

        public ImageSource CurrentIconImage => (ImageSource)GetValue(CurrentIconImageProperty);

        static void OnLookChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var item = (TabItem)bindable;
            item.SetValue(CurrentTextColorPropertyKey, item.IsSelected ? item.TextColorSelected : item.TextColor);
            item.SetValue(CurrentIconTextColorPropertyKey, item.IsSelected ? item.IconTextColorSelected : item.IconTextColor);
        }
    }
}
