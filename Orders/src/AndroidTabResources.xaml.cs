/*
 * Xamarin.Forms resource dictionary filled from its paired XAML markup.
 */
using Xamarin.Forms;
using UXDivers.Grial;

namespace Orders
{
    public partial class AndroidTabResources : Xamarin.Forms.ResourceDictionary
    {

        public AndroidTabResources()
        {
            // Without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
