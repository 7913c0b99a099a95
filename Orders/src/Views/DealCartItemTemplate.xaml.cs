/*
 * Code-behind for a Xamarin.Forms content view whose layout is defined in XAML.
 */
using Xamarin.Forms;

namespace Orders.Views
{
    public partial class DealCartItemTemplate : ContentView
    {
        public DealCartItemTemplate()
        {
            // Builds the XAML-declared children; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
