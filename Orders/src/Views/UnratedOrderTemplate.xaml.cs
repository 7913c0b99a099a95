/*
 * Code-behind for a Xamarin.Forms view whose content comes from its XAML markup.
 */
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    public partial class UnratedOrderTemplate : Xamarin.Forms.ContentView
    {
        public UnratedOrderTemplate()
        {
            InitializeComponent();
        }
    }
}
