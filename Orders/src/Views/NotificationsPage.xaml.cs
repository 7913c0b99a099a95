/*
 * Code-behind for a page whose XAML markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationsPage : ContentPageBase
    {
        public NotificationsPage()
        {
            // Builds the elements declared in the XAML, so they do not exist before this call.
            InitializeComponent();
        }
    }
}
