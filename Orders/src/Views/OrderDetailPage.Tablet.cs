/*
 * Code-behind for a Xamarin.Forms page whose layout is declared in XAML.
 */
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    public partial class OrderDetailPageTablet : ContentPageBase
    {
        public OrderDetailPageTablet()
        {
            // Builds the controls declared in the paired XAML markup.
            InitializeComponent();
        }
    }
}
