/*
 * Asks for an amount in a popup and returns the answer as a task: EditAmount gives the view model
 * the shared completion source, pushes the page and returns its task; closing or leaving completes
 * it with a false, zero result.
 */
using System.Threading.Tasks;
using Orders.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditAmountDialog : PopupPage
    {
        /// <summary>
        /// Completes once: whichever of the view model, OnClose or OnDisappearing sets it first
        /// decides the result, and later TrySetResult calls do nothing.
        /// </summary>
        private readonly TaskCompletionSource<EditAmountResult> _tsc;

        public EditAmountDialog()
        {
            _tsc = new TaskCompletionSource<EditAmountResult>();

            InitializeComponent();
        }

        public Task<EditAmountResult> EditAmount(decimal defaultValue, decimal balance)
        {
            BindingContext = new EditAmountViewModel(_tsc, defaultValue, balance);

            PopupNavigation.Instance.PushAsync(this);

            return _tsc.Task;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            entry.FocusEntry();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _tsc.TrySetResult(new EditAmountResult(false, decimal.Zero));
        }

        void OnClose(object sender, System.EventArgs e)
        {
            PopupNavigation.Instance.PopAsync();
            _tsc.TrySetResult(new EditAmountResult(false, decimal.Zero));
        }
    }
}
