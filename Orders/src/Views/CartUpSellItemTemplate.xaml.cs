/*
 * A Xamarin.Forms data template whose content is defined in XAML, compiled at build time, and
 * loaded when constructed.
 */
using Orders.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CartUpSellItemTemplate : DataTemplate
    {
        public CartUpSellItemTemplate()
        {
            // Applies the XAML markup; without this call the template has none of its defined
            // content.
            InitializeComponent();
        }
    }
}
