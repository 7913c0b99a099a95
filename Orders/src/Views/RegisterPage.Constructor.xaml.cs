/*
 * Constructs the page by loading its XAML-declared layout and controls.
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
