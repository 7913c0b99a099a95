/*
 * Code-behind for a Xamarin.Forms content view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PageMessageTemplate : ContentView
    {
		public PageMessageTemplate ()
		{
            // Builds the XAML-declared elements, so named children stay null until this runs.
            InitializeComponent();
        }
	}
}
