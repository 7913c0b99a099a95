/*
 * Code-behind for a tablet page whose XAML is compiled and loaded when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Orders.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class WelcomePageTablet : ContentPageBase
    {
        public WelcomePageTablet()
        {
            // Loads the page's XAML; named elements are unavailable before this runs.
            InitializeComponent();
        }
    }
}
