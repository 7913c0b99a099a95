using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMenuPage : ContentPage
    {
        public MainMenuPage()
        {
            // Builds the XAML view; its menu bindings need a BindingContext this constructor never
            // sets.
            InitializeComponent();
        }       
    }
}
