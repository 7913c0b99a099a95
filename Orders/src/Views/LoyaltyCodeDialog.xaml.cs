/*
 * Shows itself as a popup and returns a task that completes with the view model's answer, or false
 * if the popup closes unanswered.
 */
using Orders.ViewModels;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using UXDivers.Grial;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoyaltyCodeDialog : Rg.Plugins.Popup.Pages.PopupPage
    {
        readonly TaskCompletionSource<bool> _tsc;
        public LoyaltyCodeDialog()
        {
            _tsc = new TaskCompletionSource<bool>();
            InitializeComponent();
        }

        public Task<bool> ShowCode()
        {
            // The view model shares this completion source, so it can set the result before the
            // popup disappears.
            BindingContext = new LoyaltyCodeViewModel(_tsc);
            PopupNavigation.Instance.PushAsync(this);

            return _tsc.Task;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // TrySetResult keeps any answer already set, so false only reaches callers still
            // waiting.
            _tsc.TrySetResult(false);
        }

        private void OnClose(object sender, EventArgs e)
        {
            PopupNavigation.Instance.PopAsync();
        }
    }
}
