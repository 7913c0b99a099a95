/*
 * Backs a XAML dialog whose close handler dismisses the topmost popup through Rg.Plugins popup
 * navigation.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SimpleDialogNoTitle {
		public SimpleDialogNoTitle() {
			InitializeComponent();
		}

		/// <summary>
		/// Pops whatever popup is on top of the stack, which need not be this instance.
		/// </summary>
		void OnClose(object sender, EventArgs eventArgs) {
			Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
		}
	}
}
