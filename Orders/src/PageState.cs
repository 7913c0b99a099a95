/*
 * Page display state: normal content, an error, or nothing to show; Normal is the default.
 */
namespace Orders
{
    public enum PageState
    {
        Normal,
        Error,
        Empty
    }
}
