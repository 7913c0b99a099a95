/*
 * A Xamarin.Forms view that holds a list of options, a command, a size flag and a selection given
 * either as an item or as an index. Both selection properties share one change callback, which
 * scrolls the view's collection to the new selection. An index scrolls on the main thread and
 * stops there, while an item scrolls at once and then runs the command.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;

namespace Orders
{
    public partial class HorizontalOptionSelector : ContentView
    {
        public static readonly BindableProperty LargeSizeProperty = BindableProperty.Create(nameof(LargeSize),
            typeof(bool), typeof(HorizontalOptionSelector), false);

        public bool LargeSize
        {
            get { return (bool)GetValue(LargeSizeProperty); }
            set { SetValue(LargeSizeProperty, value); }
        }

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), 
            typeof(IList), typeof(HorizontalOptionSelector));

        public IList ItemsSource
        {
            get { return (IList)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command),
            typeof(ICommand), typeof(HorizontalOptionSelector));
        
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem),
            typeof(object), typeof(HorizontalOptionSelector), null, propertyChanged: OnSelectedItemChanged);

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>
        /// The default of -1 means no index is selected, and the change callback ignores it.
        /// </summary>
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex),
            typeof(int), typeof(HorizontalOptionSelector), -1, propertyChanged: OnSelectedItemChanged);

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public HorizontalOptionSelector()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Centers the current item rather than just bringing it into view, and does nothing when
        /// no item is selected.
        /// </summary>
        public void ForceFocusSelectedItem()
        {
            if (SelectedItem != null)
            {
                collection.ScrollTo(SelectedItem, null, ScrollToPosition.Center, true);
            }
        }

        static void OnSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var selector = bindable as HorizontalOptionSelector;
            if (selector != null)
            {
                // Any int value is taken as an index, so a negative value, such as -1, scrolls
                // nothing and skips the command.
                if (newValue is int index)
                {
                    if (index > -1)
                    {
                        // The scroll is queued on the UI thread, because an index can be set from
                        // a binding on another thread.
                        Device.BeginInvokeOnMainThread(() =>
                                selector.collection.ScrollTo(index, -1, ScrollToPosition.MakeVisible, true));

                        return;
                    }

                    return;
                }

                // An item change needs ItemsSource to be set. The command receives SelectedItem,
                // which already equals newValue, because the callback runs after the value is
                // stored.
                if (newValue != null && selector.ItemsSource != null)
                {
                    selector.collection.ScrollTo(newValue, null, ScrollToPosition.MakeVisible, true);
                    selector.Command?.Execute(selector.SelectedItem);
                }
            }
        }
    }
}
