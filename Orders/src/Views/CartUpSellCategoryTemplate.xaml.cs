/*
 * Data template whose item layout comes from its paired XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Orders.Views;

namespace Orders.Views
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class CartUpSellCategoryTemplate : DataTemplate
	{
		public CartUpSellCategoryTemplate ()
		{
			// Builds the template's content from that markup.
			InitializeComponent ();
		}
	}
}
