/*
 * Code-behind for a reusable Xamarin.Forms view defined in XAML.
 */
using Xamarin.Forms;

namespace Orders.Views
{
	public partial class OrderPendingTemplate : ContentView
	{
		public OrderPendingTemplate()
		{
			// Builds the controls declared in this view's XAML.
			InitializeComponent();
		}
	}
}
