/*
 * Code-behind for a Xamarin.Forms content view whose layout comes from its XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    public partial class DailySpecialTemplate : ContentView
    {
        public DailySpecialTemplate()
        {
            InitializeComponent();
        }
    }
}
