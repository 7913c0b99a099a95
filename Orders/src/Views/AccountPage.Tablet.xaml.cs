/*
 * Code-behind page whose constructor builds its content from the paired XAML markup.
 */
using Xamarin.Forms;

namespace Orders.Views
{
    public partial class AccountPageTablet : ContentPageBase
    {
        public AccountPageTablet()
        {
            InitializeComponent();
        }
    }
}
