using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    [XamlFilePath("Views/Shopping/Tablets/OrderDetailPage.Tablet.xaml")]
    public partial class OrderDetailPageTablet : ContentPageBase
    {
        public OrderDetailPageTablet()
        {
            // InitializeComponent loads the linked XAML; must run before named elements are used.
            InitializeComponent();
        }
    }
}
