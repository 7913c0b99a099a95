namespace Orders
{
    /// <summary>
    /// Made known to Grial's Eval expressions at start-up (App.OnInitialized).
    /// </summary>
    public static class ElementPositionHelper
    {
    }
}
