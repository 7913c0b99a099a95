/*
 * Sets up the page once at construction, then refocuses the selected item in sizes each time the
 * page appears.
 */
namespace Orders.Views
{
    public partial class CustomizerPage : ContentPageBase
    {
        public CustomizerPage()
        {
            InitializeComponent();
            LoadTemplates();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            sizes.ForceFocusSelectedItem();
        }
    }
}
