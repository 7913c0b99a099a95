/*
 * Shows a popup whose caller awaits a promo code result. AddCode gives the view model the shared
 * completion source, pushes the page and returns its task. Closing or dismissing completes the
 * task with an empty, false result unless a result was already set.
 */
using System.Threading.Tasks;
using Orders.ViewModels;
using Rg.Plugins.Popup.Services;

namespace Orders.Views
{

    public partial class PromoCodeDialog : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Created once per dialog, so each instance yields only one result.
        /// </summary>
        readonly TaskCompletionSource<PromoCodeResult> _tsc;
        public PromoCodeDialog()
        {
            _tsc = new TaskCompletionSource<PromoCodeResult>();
            InitializeComponent();
        }

        public Task<PromoCodeResult> AddCode()
        {
            BindingContext = new PromoCodeViewModel(_tsc);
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
            // TrySetResult leaves any earlier result in place, so dismissing after a result was
            // set changes nothing.
            _tsc.TrySetResult(new PromoCodeResult(false, string.Empty, string.Empty));
        }

        void OnClose(object sender, System.EventArgs e)
        {
            PopupNavigation.Instance.PopAsync();
            _tsc.TrySetResult(new PromoCodeResult(false, string.Empty, string.Empty));
        }
    }
}
