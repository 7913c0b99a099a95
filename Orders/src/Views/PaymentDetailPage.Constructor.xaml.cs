/*
 * Constructs the page and builds its controls from the page's XAML markup.
 */
using Xamarin.Forms;

namespace Orders.Views
{
    public partial class PaymentDetailPage : ContentPageBase
    {
        public PaymentDetailPage()
        {
            InitializeComponent();
        }
    }
}
