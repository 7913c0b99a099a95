/*
 * A Xamarin.Forms content view that builds its layout from markup when constructed.
 */
using Xamarin.Forms;

namespace Orders
{
    public partial class ActivityIndicator : ContentView
    {
        public ActivityIndicator()
        {
            // Child elements declared in the XAML exist only after this call returns.
            InitializeComponent();
        }

        public void Start()
        {

        }

        public void Stop()
        {
            
        }
    }
}
