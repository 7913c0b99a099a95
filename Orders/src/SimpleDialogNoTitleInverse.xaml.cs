/*
 * Popup page built from its XAML; its close handler pops the topmost popup, animated.
 */
using Rg.Plugins.Popup.Pages;

namespace Orders 
{
	public partial class SimpleDialogNoTitleInverse : PopupPage
	{
		public SimpleDialogNoTitleInverse ()
		{
			InitializeComponent ();
		}

		void OnClose(object sender, System.EventArgs e)
		{
			Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
		}
	}
}
