/*
 * Xamarin.Forms page whose constructor only loads its XAML-declared layout through
 * InitializeComponent.
 */
using Xamarin.Forms;

namespace Orders.Views
{
    public partial class LoyaltyPage : ContentPageBase
    {
        public LoyaltyPage()
        {
            InitializeComponent();
        }
    }
}
