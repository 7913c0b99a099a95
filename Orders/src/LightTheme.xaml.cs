/*
 * Resource dictionary whose entries are filled from its paired XAML.
 */
using Xamarin.Forms;

namespace Orders
{
    public partial class LightTheme : ResourceDictionary
    {
        public LightTheme()
        {
            // Without this call, the dictionary stays empty.
            InitializeComponent();
        }
    }
}
