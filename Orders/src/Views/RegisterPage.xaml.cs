/*
 * Page code-behind whose constructor builds the layout declared in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
	public partial class RegisterPage : ContentPageBase
	{
		public RegisterPage()
		{
			InitializeComponent();
		}
	}
}
