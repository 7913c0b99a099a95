/*
 * Shows a popup whose task gives the caller a BuddyCardResult: ChooseCard binds a view model
 * sharing the completion source, pushes the popup and returns the task, which closing or leaving
 * the popup completes as not chosen.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Orders.ViewModels;
using Rg.Plugins.Popup.Services;
using Shared;
using UXDivers.Grial;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectBuddyCardDialog : Rg.Plugins.Popup.Pages.PopupPage
    {
        #region Data members

        /// <summary>
        /// Created once per dialog, so a second ChooseCard call returns the already completed task.
        /// </summary>
        private readonly TaskCompletionSource<BuddyCardResult> _tsc;

        #endregion

        public SelectBuddyCardDialog()
        {
            _tsc = new TaskCompletionSource<BuddyCardResult>();
            InitializeComponent();
        }

        public Task<BuddyCardResult> ChooseCard(List<CardData> cards)
        {
            BindingContext = new SelectBuddyCardViewModel(_tsc, cards);

            PopupNavigation.Instance.PushAsync(this);

            return _tsc.Task;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Completes the waiting caller however the popup leaves; TrySetResult keeps any result
            // set earlier.
            _tsc.TrySetResult(new BuddyCardResult(false, null));
        }

        private void OnClose(object sender, System.EventArgs e)
        {
            PopupNavigation.Instance.PopAsync();
            _tsc.TrySetResult(new BuddyCardResult(false, null));
        }
    }
}
