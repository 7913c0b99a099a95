/*
 * Builds a Xamarin.Forms resource dictionary whose entries are declared in XAML.
 */
using Xamarin.Forms;

namespace Orders
{
	public partial class SimpleTabResources : ResourceDictionary
	{
		public SimpleTabResources()
		{
			// Loads the XAML-declared entries; without this call the dictionary stays empty.
			InitializeComponent ();
		}
	}
}
