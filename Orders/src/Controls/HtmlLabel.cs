using Xamarin.Forms;

namespace Orders
{
    /// <summary>
    /// A label whose Text is HTML (page messages come from the server as HTML).
    /// </summary>
    public class HtmlLabel : Label
    {
        public HtmlLabel()
        {
            TextType = TextType.Html;
        }
    }
}
