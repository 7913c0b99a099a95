/*
 * Backs a Xamarin.Forms content view whose constructor only builds its XAML-declared layout.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Orders
{
    public partial class UserConfigurationBar : ContentView
    {
        public UserConfigurationBar()
        {
            InitializeComponent();
        }
    }
}
