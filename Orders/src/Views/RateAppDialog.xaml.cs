/*
 * Shows a popup asking the user to rate an order and returns a task that completes once the popup
 * closes. The view model is handed the same completion source, and closing or disappearing reports
 * false.
 */
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RateAppDialog : Rg.Plugins.Popup.Pages.PopupPage
	{
		private readonly TaskCompletionSource<bool> _tsc;
		public RateAppDialog()
		{
			_tsc = new TaskCompletionSource<bool>();
			InitializeComponent();
		}
		/// <summary>
		/// PushAsync is not awaited. The completion source is created once per dialog, so after it
		/// completes, calling this again returns the already-finished task.
		/// </summary>
		public Task<bool> RateOrder(string orderGuid)
		{
			BindingContext = new ViewModels.RateAppViewModel(_tsc, orderGuid);
			PopupNavigation.Instance.PushAsync(this);
			return _tsc.Task;
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			// TrySetResult keeps any result set earlier, so false is reported only if nothing
			// completed the task first.
			_tsc.TrySetResult(false);
		}
		void OnClose(object sender, EventArgs e)
		{
			PopupNavigation.Instance.PopAsync();
			_tsc.TrySetResult(false);
		}
	}
}
