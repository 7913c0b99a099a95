/*
 * Adds two scroll commands to CollectionView that the control creates itself and pushes out to the
 * binding source, so a view model can scroll the list without holding a reference to the view.
 * Both commands are assigned once, in the constructor. Because the properties default to
 * OneWayToSource, a binding attached later copies the control's command into the view-model
 * property instead of reading from it.
 */
using System.Collections;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Orders.Views
{
    /// <summary>
    /// A CollectionView that hands its view model two commands (the bindings are OneWayToSource
    /// by default): ScrollToTopCommand scrolls to the first item, ScrollToItemCommand to the item
    /// given as parameter.
    /// </summary>
    public class ExtendedCollectionView : CollectionView
    {
        public static readonly BindableProperty ScrollToTopCommandProperty = BindableProperty.Create(nameof(ScrollToTopCommand),
            typeof(ICommand), typeof(ExtendedCollectionView), null, BindingMode.OneWayToSource);

        public ICommand ScrollToTopCommand
        {
            get { return (ICommand)GetValue(ScrollToTopCommandProperty); }
            set { SetValue(ScrollToTopCommandProperty, value); }
        }

        public static readonly BindableProperty ScrollToItemCommandProperty = BindableProperty.Create(nameof(ScrollToItemCommand),
            typeof(ICommand), typeof(ExtendedCollectionView), null, BindingMode.OneWayToSource);

        public ICommand ScrollToItemCommand
        {
            get { return (ICommand)GetValue(ScrollToItemCommandProperty); }
            set { SetValue(ScrollToItemCommandProperty, value); }
        }

        public ExtendedCollectionView()
        {
            ScrollToTopCommand = new Command(() =>
            {
                // ItemsSource is only typed as an IEnumerable here, so it is cast to objects
                // first; a null or empty source leaves first null and the command does nothing.
                var first = (ItemsSource as IEnumerable)?.Cast<object>().FirstOrDefault();
                if (first != null)
                {
                    // Jumps without animation and aligns to the start, unlike ScrollToItemCommand,
                    // which animates by default and centers its item.
                    ScrollTo(first, position: ScrollToPosition.Start, animate: false);
                }
            });
            ScrollToItemCommand = new Command(item =>
            {
                // A null command parameter is ignored rather than passed to ScrollTo.
                if (item != null)
                {
                    ScrollTo(item, position: ScrollToPosition.Center);
                }
            });
        }
    }
}
