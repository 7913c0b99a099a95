/*
 * Loads the page's XAML, then makes a new MainMenuPage its flyout pane.
 */
using Xamarin.Forms;

namespace Orders.Views
{
    public partial class RootMasterDetailPage : FlyoutPage
    {
        public RootMasterDetailPage()
        {
            InitializeComponent();
            
            var detail = new MainMenuPage();
            // Set after InitializeComponent, so it overrides any flyout assigned in XAML.
            Flyout = detail;
        }
    }
}
