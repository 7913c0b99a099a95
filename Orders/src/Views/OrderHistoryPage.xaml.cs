/*
 * Page class whose XAML markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderHistoryPage : ContentPageBase
    {
        public OrderHistoryPage()
        {
            // Builds the XAML-defined elements; they are unavailable before this call.
            InitializeComponent();
        }
    }
}
