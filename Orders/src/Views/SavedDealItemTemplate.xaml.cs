/*
 * Xamarin.Forms content view whose constructor only builds its XAML-declared controls.
 */
using Xamarin.Forms;

namespace Orders.Views
{
    public partial class SavedDealItemTemplate : ContentView
    {
        public SavedDealItemTemplate()
        {
            InitializeComponent();
        }
    }
}
