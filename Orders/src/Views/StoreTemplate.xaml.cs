/*
 * Code-behind for a Xamarin.Forms content view whose layout comes from compiled XAML.
 */
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StoreTemplate : ContentView
    {
        public StoreTemplate()
        {
            // Builds the elements declared in the XAML; they exist only after this call.
            InitializeComponent();
        }
    }
}
