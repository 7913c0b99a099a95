/*
 * Shows a popup and hands its outcome back as a task: Validate binds a view model that receives
 * the shared completion source, pushes the popup and returns that source's task.
 */
using System;
using System.CodeDom.Compiler;
using System.Threading.Tasks;
using Orders.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Shared;
using Xamarin.Forms.Internals;

namespace Orders.Views
{
    public partial class AddBuddyCardDialog : PopupPage
	{
		#region Attributes

		/// <summary>
		/// TrySetResult keeps only the first result, so later close or disappear calls do nothing.
		/// </summary>
		private readonly TaskCompletionSource<BuddyCardResult> _tsc;

		#endregion Attributes

		#region Constructors

		public AddBuddyCardDialog()
		{
			_tsc = new TaskCompletionSource<BuddyCardResult>();
			InitializeComponent();
		}

		#endregion Constructors

		#region Public methods

		public Task<BuddyCardResult> Validate(bool saveCard)
		{
			BindingContext = new AddBuddyCardViewModel(_tsc, saveCard);
			PopupNavigation.Instance.PushAsync(this);
			return _tsc.Task;
		}

		#endregion Public methods

		#region Private methods

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			// Resumes awaiting callers with a negative result if the popup leaves without one.
			_tsc.TrySetResult(new BuddyCardResult(false, null));
		}

		private void OnClose(object sender, EventArgs e)
		{
			PopupNavigation.Instance.PopAsync();
			_tsc.TrySetResult(new BuddyCardResult(false, null));
		}

		#endregion Private methods
	}
}
