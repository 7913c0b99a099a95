/*
 * Resource dictionary whose constructor fills itself from its paired XAML markup.
 */
using Xamarin.Forms;

namespace Orders {
	public partial class CustomTabResources : ResourceDictionary {
		public CustomTabResources ()
		{
			InitializeComponent ();
		}
	}
}
