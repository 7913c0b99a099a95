/*
 * Page whose constructor builds its layout from the paired XAML markup.
 */
using Xamarin.Forms;

namespace Orders.Views
{
    public partial class LoginPage : ContentPageBase
    {
        public LoginPage()
        {
            // Creates the XAML-declared elements, so they exist only after this call.
            InitializeComponent();
        }
    }
}
