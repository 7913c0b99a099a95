/*
 * Code-behind for a compiled XAML content view; its constructor only builds the markup-defined
 * layout.
 */
using UXDivers.Grial;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TemplateItemTemplate : ContentView
    {
        public TemplateItemTemplate()
        {
            InitializeComponent();
        }
    }
}
