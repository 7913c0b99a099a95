/*
 * Code-behind for a content view whose whole layout comes from its compiled XAML.
 */
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpSellItemTemplate : ContentView
    {
        public UpSellItemTemplate()
        {
            // Builds the XAML-declared content; without it the view stays empty.
            InitializeComponent();
        }
    }
}
