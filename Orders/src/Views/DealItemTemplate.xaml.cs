/*
 * Reusable content view whose layout and content come from its paired XAML markup.
 */
using Orders.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using UXDivers.Grial;

namespace Orders.Views
{
    public partial class DealItemTemplate : ContentView
    {
        public DealItemTemplate()
        {
            // Builds the XAML-declared children before anything uses them.
            InitializeComponent();
        }
    }
}
