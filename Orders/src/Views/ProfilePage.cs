/*
 * A page whose layout comes from XAML compiled at build time.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Orders.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : ContentPageBase
    {
        public ProfilePage()
        {
            // Builds the XAML-defined controls; named elements stay null until this call.
            InitializeComponent();
        }
    }
}
