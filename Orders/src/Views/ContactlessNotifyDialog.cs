/*
 * Shows a popup of options and returns the user's pick as a task by handing one shared completion
 * source to the view model; closing or dismissing the popup completes it with an empty string
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Orders.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Orders.Views
{
    public partial class ContactlessNotifyDialog : PopupPage
    {
	    /// <summary>
	    /// Completes only once, so whichever result is set first wins.
	    /// </summary>
	    private readonly TaskCompletionSource<string> _tsc;

		public ContactlessNotifyDialog()
		{
			_tsc = new TaskCompletionSource<string>();
			InitializeComponent();
		}

		public Task<string> Choose(List<string> options)
		{
			BindingContext = new ContactlessNotifyViewModel(_tsc, options);
			PopupNavigation.Instance.PushAsync(this);
			
			// This task finishes when a result is set or the popup closes, not when the push
			// completes.
			return  _tsc.Task;
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			// An empty string means no option was chosen.
			_tsc.TrySetResult(String.Empty);
		}

		void OnClose(object sender, EventArgs e)
		{
			PopupNavigation.Instance.PopAsync();
			_tsc.TrySetResult(String.Empty);
		}
	}
}
