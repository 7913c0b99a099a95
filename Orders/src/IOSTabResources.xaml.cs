/*
 * Resource dictionary filled from its paired XAML markup.
 */
using Xamarin.Forms;

namespace Orders
{
    public partial class IOSTabResources : ResourceDictionary
	{
		public IOSTabResources ()
		{
			// Without this call, the dictionary stays empty.
			InitializeComponent ();
		}
	}
}
