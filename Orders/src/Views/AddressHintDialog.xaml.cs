/*
 * A popup page that opens over the current screen, each time with a fresh AddressHintViewModel as
 * its binding context, and removes itself from the popup stack when closed.
 */
using System.Threading.Tasks;
using Orders.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddressHintDialog : PopupPage
	{
		public AddressHintDialog()
		{
			InitializeComponent();
		}

		public static Task ShowAddressHint()
		{
			var hintDialog = new AddressHintDialog();
			// Each call creates its own view model, so no state carries over from one showing to
			// the next.
			hintDialog.BindingContext = new AddressHintViewModel();
			return PopupNavigation.Instance.PushAsync(hintDialog);
		}

		void OnClose(object sender, System.EventArgs e)
		{
			// The pop is not awaited, so the handler returns before it completes.
			PopupNavigation.Instance.PopAsync();
		}
	}
}
