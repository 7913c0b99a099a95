// Stand-in for UXDivers.Grial's Repeater: a stack of views built from ItemTemplate for each item
// of ItemsSource (SelectedItemTemplate for the selected one); tapping an item selects it.
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace UXDivers.Grial
{
    public enum InitialSelection
    {
        None,
        First
    }

    public class Repeater : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(Repeater), null, propertyChanged: OnItemsSourceChanged);
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(Repeater), null, propertyChanged: OnChanged);
        public static readonly BindableProperty SelectedItemTemplateProperty = BindableProperty.Create(nameof(SelectedItemTemplate), typeof(DataTemplate), typeof(Repeater), null, propertyChanged: OnChanged);
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(Repeater), null, BindingMode.TwoWay, propertyChanged: OnChanged);
        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(Repeater), SelectionMode.None, propertyChanged: OnChanged);
        public static readonly BindableProperty InitialSelectionProperty = BindableProperty.Create(nameof(InitialSelection), typeof(InitialSelection), typeof(Repeater), InitialSelection.None, propertyChanged: OnChanged);
        public static readonly BindableProperty ItemSizeProperty = BindableProperty.Create(nameof(ItemSize), typeof(double), typeof(Repeater), -1d, propertyChanged: OnChanged);

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public DataTemplate SelectedItemTemplate
        {
            get => (DataTemplate)GetValue(SelectedItemTemplateProperty);
            set => SetValue(SelectedItemTemplateProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public SelectionMode SelectionMode
        {
            get => (SelectionMode)GetValue(SelectionModeProperty);
            set => SetValue(SelectionModeProperty, value);
        }

        public InitialSelection InitialSelection
        {
            get => (InitialSelection)GetValue(InitialSelectionProperty);
            set => SetValue(InitialSelectionProperty, value);
        }

        public double ItemSize
        {
            get => (double)GetValue(ItemSizeProperty);
            set => SetValue(ItemSizeProperty, value);
        }

        static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var repeater = (Repeater)bindable;
            if (oldValue is INotifyCollectionChanged oldItems)
                oldItems.CollectionChanged -= repeater.OnItemsChanged;
            if (newValue is INotifyCollectionChanged newItems)
                newItems.CollectionChanged += repeater.OnItemsChanged;
            repeater.Build();
        }

        static void OnChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((Repeater)bindable).Build();
        }

        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            Build();
        }

        void Build()
        {
            Children.Clear();
            var items = ItemsSource?.Cast<object>().ToList();
            if (items == null || ItemTemplate == null)
                return;
            if (SelectedItem == null && InitialSelection == InitialSelection.First && SelectionMode != SelectionMode.None && items.Count > 0)
            {
                // Setting the selection builds the views again.
                SelectedItem = items[0];
                return;
            }
            foreach (var item in items)
            {
                var template = SelectedItemTemplate != null && Equals(item, SelectedItem) ? SelectedItemTemplate : ItemTemplate;
                if (template is DataTemplateSelector selector)
                    template = selector.SelectTemplate(item, this);
                var view = (View)template.CreateContent();
                view.BindingContext = item;
                if (ItemSize >= 0)
                {
                    if (Orientation == StackOrientation.Vertical)
                        view.HeightRequest = ItemSize;
                    else
                        view.WidthRequest = ItemSize;
                }
                var tap = new TapGestureRecognizer();
                tap.Tapped += (sender, args) =>
                {
                    if (SelectionMode != SelectionMode.None)
                        SelectedItem = item;
                };
                view.GestureRecognizers.Add(tap);
                Children.Add(view);
            }
        }
    }
}
