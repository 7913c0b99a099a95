/*
 * Builds the customizer page, whose layout comes from XAML that is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomizerPage : ContentPageBase
    {
        public CustomizerPage()
        {
            // Creates the XAML-declared controls; named elements stay null until this call.
            InitializeComponent();
        }
    }
}
