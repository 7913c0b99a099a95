using FFImageLoading.Forms;

namespace Orders.Views
{
    /// <summary>
    /// The category banner of the menu: a cached image whose Source and Aspect the page sets.
    /// </summary>
    public class BannerImage : CachedImage
    {
    }
}
