/*
 * Constructs a tablet page whose layout comes entirely from its XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
	public partial class OrderPlacedPageTablet : ContentPageBase
    {
		public OrderPlacedPageTablet()
		{
			InitializeComponent();
		}
    }
}
