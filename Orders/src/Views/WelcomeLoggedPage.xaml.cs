using Orders.Helpers;
using Orders.ViewModels;
using UXDivers.Grial;
using Xamanimation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WelcomeLoggedPage : ContentPageBase
    {
    }
}
