/*
 * Partial view class whose layout and controls are defined in its XAML.
 */
using Xamarin.Forms;

namespace Orders.Views
{
    public partial class ContinueOrderTemplate : ContentView
    {
        public ContinueOrderTemplate()
        {
            // Builds the XAML-declared controls; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
