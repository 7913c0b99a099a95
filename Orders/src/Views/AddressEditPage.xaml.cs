/*
 * Page code-behind whose XAML is compiled at build time and loaded by its constructor.
 */
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddressEditPage : ContentPageBase
    {
        public AddressEditPage()
        {
            InitializeComponent();
        }
    }
}
