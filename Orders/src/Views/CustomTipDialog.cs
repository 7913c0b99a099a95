/*
 * Shows a popup that asks for a custom tip and returns the outcome as an awaitable task.
 * SetCustomTip gives the view model the shared completion source, pushes the popup and returns its
 * task. Closing or disappearing completes the task with an unaccepted, zero result unless it has
 * already completed.
 */
using System;
using System.Threading.Tasks;
using Orders.ViewModels;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using UXDivers.Grial;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders.Views
{
    public partial class CustomTipDialog : PopupPage
    {
        private readonly TaskCompletionSource<CustomTipResult> _tsc;

        public CustomTipDialog()
        {
            _tsc = new TaskCompletionSource<CustomTipResult>();
            InitializeComponent();
        }

        public System.Threading.Tasks.Task<CustomTipResult> SetCustomTip(decimal defaultValue, TipType type)
        {
            BindingContext = new CustomTipViewModel(_tsc, defaultValue, type);
            // PushAsync is not awaited, so the caller gets the task before the popup is shown.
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
            // TrySetResult does nothing if the task already completed, so an earlier result is
            // kept.
            _tsc.TrySetResult(new CustomTipResult(false, 0, TipType.None));
        }

        private void OnClose(object sender, EventArgs e)
        {
            PopupNavigation.Instance.PopAsync();
            // Popping also triggers OnDisappearing, and TrySetResult lets only the first
            // completion take effect.
            _tsc.TrySetResult(new CustomTipResult(false, 0, TipType.None));
        }
    }
}
