/*
 * Code-behind for a payment method page whose XAML is compiled at build time; the constructor only
 * loads that markup.
 */
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XE = Xamarin.Essentials;

namespace Orders.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentMethodPage : ContentPageBase
    {
        public PaymentMethodPage()
        {
            // Builds the XAML-defined elements; named elements are null until this call runs.
            InitializeComponent();
        }
    }
}
