/*
 * A popup page built from compiled XAML, whose close handler dismisses the topmost popup through
 * the plugin's shared navigation stack.
 */
using System;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Orders
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IrregularDialog : Rg.Plugins.Popup.Pages.PopupPage
    {
        public IrregularDialog()
        { InitializeComponent(); }


        #region Eventos

        void OnClose(object sender, EventArgs e)
        {
            // The returned task isn't awaited, so the handler returns before the popup finishes
            // closing.
            PopupNavigation.Instance.PopAsync();
            
        }

        #endregion
    }
}
