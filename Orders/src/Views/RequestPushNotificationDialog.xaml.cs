/*
 * Shows a popup about push notifications and exposes its outcome as a Task<bool> for the caller to
 * await. The view model is handed the same completion source, and any dismissal completes it with
 * false unless it was already completed.
 */
using System.Threading.Tasks;
using Orders.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class RequestPushNotificationDialog : PopupPage
	{
		readonly TaskCompletionSource<bool> _tsc;

		public RequestPushNotificationDialog ()
		{
			_tsc = new TaskCompletionSource<bool>();

			InitializeComponent ();
		}

		public Task<bool> RequestPushNotification()
		{
			BindingContext = new RequestPushNotificationViewModel(_tsc);

			// The push is not awaited, so the caller gets the pending task at once.
			PopupNavigation.Instance.PushAsync(this, true);

			return _tsc.Task;
		}

		void OnClose (object sender, System.EventArgs e)
		{
			PopupNavigation.Instance.PopAsync (true);
		}

		protected override void OnDisappearing ()
		{
			base.OnDisappearing ();

			// TrySetResult leaves an earlier result unchanged instead of throwing.
			_tsc.TrySetResult (false);
		}
	}
}
