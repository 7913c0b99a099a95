/*
 * Shows an image in a popup page pushed onto the popup navigation stack, and removes that page
 * when the close element is tapped.
 */
using System;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;


namespace Orders.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QrViewerDialog : PopupPage
    {
        public QrViewerDialog()
        {
            InitializeComponent();
        }

        public static void Show(ImageSource image)
        {
            var d = new QrViewerDialog();
            d.Qr.Source = image;

            // Not awaited, so Show returns before the popup appears.
            PopupNavigation.Instance.PushAsync(d);
        }

        private void Close_Tapped(object sender, EventArgs e)
        {
            // Removes this instance specifically, not merely the topmost popup.
            PopupNavigation.Instance.RemovePageAsync(this);
        }
    }
}
