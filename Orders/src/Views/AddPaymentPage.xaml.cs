/*
 * Xamarin.Forms page code-behind whose constructor just builds the page from its XAML.
 */
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    public partial class AddPaymentPage : ContentPageBase
    {
        public AddPaymentPage()
        {
            // Creates the XAML-declared controls, so any code using them must follow this call.
            InitializeComponent();
        }
    }
}
