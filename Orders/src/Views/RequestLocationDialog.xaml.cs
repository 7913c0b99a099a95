/*
 * Shows a popup that asks for a location and returns the answer as a task: RequestLocation hands
 * the completion source to the view model, pushes the page and returns its task. When the page
 * disappears, the task gets a false/false result unless it was already completed.
 */
using Orders.ViewModels;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RequestLocationDialog : PopupPage
    {
        private readonly TaskCompletionSource<RequestLocationResult> _tsc;
        public RequestLocationDialog()
        {
            _tsc = new TaskCompletionSource<RequestLocationResult>();
            InitializeComponent();
        }

        public Task<RequestLocationResult> RequestLocation(Shared.OrderType orderType)
        {
            BindingContext = new RequestLocationViewModel(_tsc, orderType);
            // The push is not awaited, so the caller gets the task at once.
            PopupNavigation.Instance.PushAsync(this);

            return _tsc.Task;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // TrySetResult keeps any earlier result, so this only supplies the default when the
            // popup is dismissed without an answer.
            _tsc.TrySetResult(new RequestLocationResult(false, false));
        }

        private void OnClose(object sender, EventArgs e)
        {
            PopupNavigation.Instance.PopAsync();
        }
    }
}
