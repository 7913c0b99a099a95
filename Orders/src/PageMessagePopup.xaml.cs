/*
 * Shows a message as a popup page, binding its XAML to a view model built from the message and
 * notification type, and closes itself when the close handler fires.
 */
using Orders.Api.Data;
using Orders.Helpers;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PageMessagePopup : PopupPage
    {
        public PageMessagePopup(MessageData message, NotificationType type = NotificationType.Success, int index = 0)
        {
            InitializeComponent();
            // Set after InitializeComponent so the bindings declared in the XAML resolve against
            // this view model.
            BindingContext = new PageMessageViewModel(message, type);
        }


        private void OnClose(object sender, EventArgs e)
        {
            // Pops whichever popup is topmost on the shared popup stack, which is this page only
            // while nothing was pushed above it.
            PopupNavigation.Instance.PopAsync();
        }
    }
}
