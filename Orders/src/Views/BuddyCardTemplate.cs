/*
 * A Xamarin.Forms content view whose layout comes from XAML compiled at build time.
 */
using UXDivers.Grial;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BuddyCardTemplate : ContentView
    {
        public BuddyCardTemplate()
        {
            // Builds the child elements declared in the view's XAML.
            InitializeComponent();
        }
    }
}
