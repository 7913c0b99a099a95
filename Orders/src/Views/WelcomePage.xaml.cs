/*
 * A compiled XAML welcome page that builds its controls and ignores the hardware back button.
 */
using FFImageLoading.Svg.Forms;

using Xamarin.Forms;

using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WelcomePage : ContentPageBase
    {

        public WelcomePage()
        {

            InitializeComponent();

            return;
        }

        /// <summary>
        /// Returning true marks the back press as handled, so Xamarin.Forms does not pop this page.
        /// </summary>
        protected override bool OnBackButtonPressed() => true;
    }
}
