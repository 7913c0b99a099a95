/*
 * Code-behind for a compiled XAML page that adds no logic beyond loading its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Shared;

namespace Orders.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DealWizardPage : ContentPageBase
    {
        public DealWizardPage()
        {
            // Without this call the controls declared in the XAML are never created.
            InitializeComponent();
        }
    }
}
