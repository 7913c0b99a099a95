/*
 * Tablet contact page that only loads its XAML-declared layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    public partial class ContactPageTablet : ContentPageBase
    {
        public ContactPageTablet()
        {
            // Named XAML elements stay null until this runs.
            InitializeComponent();
        }
    } 
}
