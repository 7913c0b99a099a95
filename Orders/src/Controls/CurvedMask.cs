using Xamarin.Forms;

namespace Orders
{
    /// <summary>
    /// The small corner piece (sized by its user) that rounds the join between a header and the
    /// card under it; it paints its BackgroundColor.
    /// </summary>
    public class CurvedMask : BoxView
    {
    }
}
