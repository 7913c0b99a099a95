/*
 * Code-behind for a reusable Xamarin.Forms view whose content is declared in XAML compiled at
 * build time.
 */
using Orders.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderCompletedTemplate : ContentView
    {
        public OrderCompletedTemplate()
        {
            // Builds the elements declared in the paired XAML; without this call the view renders
            // empty.
            InitializeComponent();
        }
    }
}
