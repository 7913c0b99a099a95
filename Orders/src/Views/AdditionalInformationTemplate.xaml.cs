/*
 * Code-behind for a Xamarin.Forms view whose layout is defined in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    public partial class AdditionalInformationTemplate : ContentView
    {
        public AdditionalInformationTemplate()
        {
            // Builds the XAML-declared content; without it the view shows nothing.
            this.InitializeComponent();
        }
    }
}
