/*
 * A page built from compiled XAML that keeps the hardware back button from navigating away from
 * it.
 */
using Xamarin.Essentials;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Orders.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderPlacedPage : ContentPageBase
    {
        public OrderPlacedPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the default navigation back never
            // happens.
            return true;
        }
    }
}
