/*
 * A ContentView whose constructor only loads the layout declared in its paired XAML markup.
 */
#nullable disable
using UXDivers.Grial;
using Xamarin.Forms;

namespace Orders
{
    public partial class ShoppingBagFloating : ContentView
    {
        public ShoppingBagFloating()
        {
            InitializeComponent();
        }
    }
}
