/*
 * Page code-behind whose constructor builds the page's content from its XAML markup.
 */
using Orders.Views;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    public partial class DealsPage : ContentPageBase
    {
        public DealsPage()
        {
            this.InitializeComponent();
        }
    }
}
