/*
 * Shows a popup for choosing an address type and returns the choice as a task. Configure binds a
 * view model that shares the page's completion source, pushes the page, and returns that task.
 * Closing or disappearing completes the task with a false result.
 */
using System;
using System.Threading.Tasks;
using Orders.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddressTypeDialog : PopupPage
    {
        private readonly TaskCompletionSource<AddressTypeResult> _tsc;

        public AddressTypeDialog()
        {
            _tsc = new TaskCompletionSource<AddressTypeResult>();
            InitializeComponent();
        }

        public Task<AddressTypeResult> Configure(string address, string city, AddressTypeResult addressType = default)
        {
            BindingContext = new AddressTypeViewModel(_tsc, address, city, addressType);
            PopupNavigation.Instance.PushAsync(this);
            return _tsc.Task;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            
            // TrySetResult does nothing if the task is already complete, so an earlier result
            // stands; otherwise the caller gets a false result instead of waiting forever.
            _tsc.TrySetResult(new AddressTypeResult(false));
        }

        private void OnClose(object sender, EventArgs e)
        {
            // Set before popping, so the later OnDisappearing attempt is ignored.
            _tsc.TrySetResult(new AddressTypeResult(false));
            PopupNavigation.Instance.PopAsync();
        }
    }
}
