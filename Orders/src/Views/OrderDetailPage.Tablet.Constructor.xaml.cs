/*
 * Constructs the page by loading its XAML layout, then setting a localized title.
 */
using Xamarin.Forms;

namespace Orders.Views
{
	public partial class OrderDetailPageTablet : ContentPageBase
	{
		public OrderDetailPageTablet() : base(true)
		{
			InitializeComponent();

			Title = L10n.GetString("checkout_view_title");
		}
	}
}
