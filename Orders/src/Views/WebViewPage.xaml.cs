/*
 * Defines a page whose constructor builds the content declared in its XAML.
 */
namespace Orders.Views {

    public partial class WebViewPage : ContentPageBase {

        public WebViewPage() {
            this.InitializeComponent();
        }
    }
}
