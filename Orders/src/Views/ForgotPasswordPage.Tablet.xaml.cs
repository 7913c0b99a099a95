/*
 * Code-behind for a tablet page; its constructor builds the XAML-compiled layout.
 */
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPasswordTablet : ContentPageBase
    {
        public ForgotPasswordTablet ()
		{
			InitializeComponent ();
		}
    }
}
