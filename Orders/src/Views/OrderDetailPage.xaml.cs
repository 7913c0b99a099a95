/*
 * Page code-behind that only builds the layout declared in its XAML.
 */
namespace Orders.Views
{
    using Orders.Models;
    using Orders.ViewModels;

    /// <summary>
    /// OrderDetailPage class.
    /// </summary>
    public partial class OrderDetailPage : ContentPageBase
    {
        public OrderDetailPage()
        {
            // Must run before any code touches elements named in the XAML.
            InitializeComponent();
        }
    }
}
