/*
 * Xamarin.Forms content view whose layout is defined in compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CategoryTemplate : ContentView
	{
		public CategoryTemplate()
		{
			// Builds this view's content from its XAML.
			InitializeComponent();
		}
	}
}
