/*
 * Backs a XAML resource dictionary and fills its entries from the paired markup when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders
{
    [XamlFilePath("Controls/Popups/Resources/DialogsResources.xaml")]
    public partial class DialogsResources : ResourceDictionary
    {
        public DialogsResources()
        {
            // Without this call, the dictionary stays empty.
            InitializeComponent();
        }
    }
}
