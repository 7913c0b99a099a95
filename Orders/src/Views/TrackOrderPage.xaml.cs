/*
 * Code-behind for a XAML page whose markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrackOrderPage : ContentPageBase
    {
        public TrackOrderPage()
        {
            // Creates the elements declared in the page's XAML.
            InitializeComponent();
        }
    }
}
