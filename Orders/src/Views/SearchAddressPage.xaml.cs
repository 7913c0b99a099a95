/*
 * Builds the address search page from its markup and, on each appearance, sets the search box's
 * IsSearchFocused flag.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism;
using Prism.Navigation;
using UXDivers.Grial;

namespace Orders.Views
{
	public partial class SearchAddressPage : ContentPageBase
	{
		
		public SearchAddressPage()
		{
			InitializeComponent();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			searchBox.IsSearchFocused = true;
		}
	}
}
