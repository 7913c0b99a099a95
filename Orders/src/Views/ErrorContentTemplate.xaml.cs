/*
 * Xamarin.Forms view whose content is built from its XAML markup by InitializeComponent.
 */
using Xamarin.Forms;

namespace Orders.Views
{
    public partial class ErrorContentTemplate : ContentView
    {
        public ErrorContentTemplate()
        {
            InitializeComponent();
        }
    }
}
