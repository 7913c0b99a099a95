/*
 * A horizontally scrolling row of buttons built with BindableLayout. CreateItem makes a button for
 * each item of ItemsSource; the button's text and weight bind to the item's Name and IsSelected,
 * while its size, command and the row spacing bind back to this control. A tap passes the item
 * itself to Command, and the control keeps no selection of its own. An item shows bold only while
 * its IsSelected is true and raises change notifications.
 */
using System.Collections;
using System.Windows.Input;
using Xamarin.Forms;

namespace Orders
{
    /// <summary>
    /// A horizontal row of filter buttons, one per item of ItemsSource showing its Name (bold
    /// while the item's IsSelected); a tap runs Command with the item.
    /// </summary>
    public class CategoriesFilterTemplate : ContentView
    {
        /// <summary>
        /// Any IEnumerable works here; an ObservableCollection lets the row follow items being
        /// added and removed.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource),
            typeof(IEnumerable), typeof(CategoriesFilterTemplate), null);

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command),
            typeof(ICommand), typeof(CategoriesFilterTemplate), null);

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// LargeSize switches every button between font size 17 and 14.
        /// </summary>
        public static readonly BindableProperty LargeSizeProperty = BindableProperty.Create(nameof(LargeSize),
            typeof(bool), typeof(CategoriesFilterTemplate), false);

        public bool LargeSize
        {
            get { return (bool)GetValue(LargeSizeProperty); }
            set { SetValue(LargeSizeProperty, value); }
        }

        /// <summary>
        /// The default gap between buttons is 6, applied to the inner row.
        /// </summary>
        public static readonly BindableProperty SpacingProperty = BindableProperty.Create(nameof(Spacing),
            typeof(double), typeof(CategoriesFilterTemplate), 6d);

        public double Spacing
        {
            get { return (double)GetValue(SpacingProperty); }
            set { SetValue(SpacingProperty, value); }
        }

        public CategoriesFilterTemplate()
        {
            var row = new StackLayout { Orientation = StackOrientation.Horizontal };
            // Bindings with source: this read from the control, not from its BindingContext, while
            // each button keeps its item as context.
            row.SetBinding(StackLayout.SpacingProperty, new Binding(nameof(Spacing), source: this));
            // The template is built from a method, so each item gets a new button.
            BindableLayout.SetItemTemplate(row, new DataTemplate(CreateItem));
            row.SetBinding(BindableLayout.ItemsSourceProperty, new Binding(nameof(ItemsSource), source: this));

            Content = new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                Content = row
            };
        }

        private View CreateItem()
        {
            var button = new Button { Padding = new Thickness(14, 0), CornerRadius = 16 };
            button.SetBinding(Button.TextProperty, "Name");
            // Each button gets its own converter; true gives Bold, and false or a non-bool value
            // gives None.
            button.SetBinding(Button.FontAttributesProperty, new Binding("IsSelected",
                converter: new BooleanToObjectConverter<FontAttributes> { TrueValue = FontAttributes.Bold, FalseValue = FontAttributes.None }));
            // For example, LargeSize true gives size 17 and false gives 14.
            button.SetBinding(Button.FontSizeProperty, new Binding(nameof(LargeSize), source: this,
                converter: new BooleanToObjectConverter<double> { TrueValue = 17, FalseValue = 14 }));
            // Command comes from the control, even though the button's BindingContext is the item.
            button.SetBinding(Button.CommandProperty, new Binding(nameof(Command), source: this));
            // The path "." binds the parameter to the item itself, so Command runs with that item.
            button.SetBinding(Button.CommandParameterProperty, ".");
            return button;
        }
    }
}
