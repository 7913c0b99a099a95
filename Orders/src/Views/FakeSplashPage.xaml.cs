/*
 * Code-behind for a page with no logic of its own; its content is declared in compiled XAML.
 */
using Prism.Navigation;
using Prism.Services;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FakeSplashPage : ContentPageBase
    {
        public FakeSplashPage()
        {
            // Builds the XAML-declared elements; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
