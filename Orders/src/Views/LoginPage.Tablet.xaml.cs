/*
 * Page whose constructor builds its XAML-compiled layout, derived from ContentPageBase.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoginPageTablet : ContentPageBase
	{
		/// <summary>
		/// InitializeComponent must run before any XAML-named elements are accessed.
		/// </summary>
		public LoginPageTablet() => InitializeComponent();
	}
}
