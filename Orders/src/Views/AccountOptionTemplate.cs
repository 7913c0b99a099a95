/*
 * Defines a Xamarin.Forms content view whose constructor only calls InitializeComponent.
 */
namespace Orders.Views {
    public partial class AccountOptionTemplate : global::Xamarin.Forms.ContentView {
        
        public AccountOptionTemplate() {
            this.InitializeComponent();
        }
    }
}
