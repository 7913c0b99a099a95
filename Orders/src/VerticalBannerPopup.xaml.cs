/*
 * Shows a banner string in a popup page whose bindings read from a view model, and removes the
 * popup when the close handler runs.
 */
using System;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VerticalBannerPopup : PopupPage
    {
        public VerticalBannerPopup(string banner)
        {
            InitializeComponent();

            BindingContext = new VerticalBannerViewModel(banner);
        }

        private void OnClose(object sender, EventArgs e)
        {
            // Pops the topmost popup with animation; the task isn't awaited, so the handler
            // returns before the close finishes.
            PopupNavigation.Instance.PopAsync(true);
        }
    }
}
