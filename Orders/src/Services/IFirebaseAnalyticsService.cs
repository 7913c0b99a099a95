namespace Orders.Services
{
    /// <summary>
    /// Implemented by the platform: its analytics service.
    /// </summary>
    public interface IFirebaseAnalyticsService
    {
    }
}
