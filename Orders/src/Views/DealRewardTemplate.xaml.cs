/*
 * Code-behind for a reusable content view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class DealRewardTemplate : ContentView
  {
    public DealRewardTemplate()
    {
      // Builds the XAML-declared elements, which don't exist before this call.
      InitializeComponent();
    }
  }
}
