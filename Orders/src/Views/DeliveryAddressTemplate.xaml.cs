/*
 * Code-behind for a Xamarin.Forms ContentView whose layout is declared in XAML.
 */
using Xamarin.Forms;

namespace Orders.Views
{
	public partial class DeliveryAddressTemplate : ContentView
	{
		public DeliveryAddressTemplate()
		{
			// Named XAML elements stay null until this call builds them.
			InitializeComponent();
		}
	}
}
