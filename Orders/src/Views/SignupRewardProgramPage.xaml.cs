/*
 * Page whose constructor only builds its layout from the paired XAML file.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using UXDivers.Grial;
using FFImageLoading.Svg.Forms;

namespace Orders.Views
{
    public partial class SignupRewardProgramPage : ContentPageBase
    {
        public SignupRewardProgramPage()
        {
            // Named XAML elements stay null until this call creates them.
            InitializeComponent();
        }
    }
}
