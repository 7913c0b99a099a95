/*
 * Gives ListView a ScrollToTopCommand that the control creates in its constructor and pushes to
 * the bound view-model property through the OneWayToSource default binding.
 */
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Orders.Views
{
    /// <summary>
    /// A ListView that hands its view model a command (OneWayToSource by default) scrolling to
    /// the first item.
    /// </summary>
    public class ExtendedListView : ListView
    {
        public static readonly BindableProperty ScrollToTopCommandProperty = BindableProperty.Create(nameof(ScrollToTopCommand),
            typeof(ICommand), typeof(ExtendedListView), null, BindingMode.OneWayToSource);

        public ICommand ScrollToTopCommand
        {
            get { return (ICommand)GetValue(ScrollToTopCommandProperty); }
            set { SetValue(ScrollToTopCommandProperty, value); }
        }

        public ExtendedListView()
        {
            ScrollToTopCommand = new Command(() =>
            {
                // A null or empty ItemsSource leaves first null, so the command does nothing; the
                // false argument below turns off the scroll animation.
                var first = ItemsSource?.Cast<object>().FirstOrDefault();
                if (first != null)
                {
                    ScrollTo(first, ScrollToPosition.Start, false);
                }
            });
        }
    }
}
