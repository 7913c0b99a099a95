/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPasswordPage : ContentPageBase
    {
        public ForgotPasswordPage()
        {
            // Creates the XAML-declared elements, so named controls exist only after this call.
            InitializeComponent();
        }
    }
}
