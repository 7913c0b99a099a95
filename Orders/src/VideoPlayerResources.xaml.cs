/*
 * Resource dictionary whose entries come from its paired compiled XAML and load when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using UXDivers.Grial;

namespace Orders
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VideoPlayerResources : ResourceDictionary
    {
        public VideoPlayerResources()
        {
            // Fills the dictionary from the XAML; without this call it holds no entries.
            InitializeComponent();
        }
    }
}
