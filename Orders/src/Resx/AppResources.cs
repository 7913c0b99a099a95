namespace Orders.Resx
{
    /// <summary>
    /// The app's string resources, kept in the application resources under "DefaultStringResources".
    /// </summary>
    public class AppResources
    {
    }
}
