/*
 * Store availability results; Failed, value 0, is the default.
 */
namespace Orders.ViewModels
{
    public enum StoreStatus
    {
        Failed,
        Open,
        CanRescheduleOrder,
        TemporaryUnable
    }
}
