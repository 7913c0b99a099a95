/*
 * Code-behind for a XAML-defined view whose constructor only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    public partial class OptionTemplate : ContentView {
    	public OptionTemplate() {
    		InitializeComponent();
    	}
    }
}
