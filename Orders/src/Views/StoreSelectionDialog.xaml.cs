/*
 * Shows a popup from which the caller awaits a store choice: SelectStore gives the view model the
 * shared completion source, pushes the popup and returns its task. Closing or disappearing
 * completes it with a not-selected result, and only the first result set counts.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Orders.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StoreSelectionDialog
    {
        /// <summary>
        /// Created once per dialog, so each instance's task completes only once and later
        /// SelectStore calls return that same task.
        /// </summary>
        private readonly TaskCompletionSource<StoreSelectionResult> _tsc;
        
        public StoreSelectionDialog()
        {
            _tsc = new TaskCompletionSource<StoreSelectionResult>();
            
            InitializeComponent();
        }

        public Task<StoreSelectionResult> SelectStore(List<Shared.StoreItemData> stores)
        {
            BindingContext = new StoreSelectionViewModel(_tsc, stores);
            PopupNavigation.Instance.PushAsync(this);
            return _tsc.Task;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // TrySetResult keeps any earlier result, so a store already chosen is not replaced by
            // this empty result.
            _tsc.TrySetResult(new StoreSelectionResult(false, null));
        }
        
        private void OnClose(object sender, EventArgs e)
        {
            PopupNavigation.Instance.PopAsync();
            // The pop is not awaited; the later OnDisappearing call finds the task already
            // completed.
            _tsc.TrySetResult(new StoreSelectionResult(false, null));
        }
    }
}
