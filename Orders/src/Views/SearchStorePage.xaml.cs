/*
 * Code-behind for a XAML-compiled page whose constructor only loads the controls declared in its
 * markup.
 */
using UXDivers.Grial;
using Xamarin.CommunityToolkit.UI;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchStorePage : ContentPageBase
    {
        public SearchStorePage()
        {
            // The controls declared in XAML are null until this call runs.
            InitializeComponent();
        }
    }
}
