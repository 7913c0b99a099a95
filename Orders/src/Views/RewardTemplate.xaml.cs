using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    /// <summary>
    /// This class is responsible for handling RewardTemplate.xaml
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RewardTemplate : ContentView
    {
        public RewardTemplate()
        {
            // Builds the compiled XAML card; Name and Expiration bind to BindingContext.
            InitializeComponent();
        }
    }
}
