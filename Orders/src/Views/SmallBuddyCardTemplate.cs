/*
 * Code-behind for a reusable view whose layout is defined in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    public partial class SmallBuddyCardTemplate : ContentView
    {
        public SmallBuddyCardTemplate()
        {
            // Builds the XAML layout; named child elements are null until it runs.
            InitializeComponent();
        }
    }
}
