/*
 * Abstract Xamarin.Forms content page with no members, which OrderHistoryPage subclasses.
 */
namespace Orders.Views
{
    public abstract class ContentPageBase : Xamarin.Forms.ContentPage
    {
    }
}
