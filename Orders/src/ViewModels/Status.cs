/*
 * Order status values from Placed (0) through Completed (9).
 */
namespace Orders.ViewModels
{
    public enum Status
    {
        Placed,
        Preparing,
        PickupReady,
        DeliveryReady,
        OnYourWay,
        Delivered,
        Closed,
        Deleted,
        Voided,
        Completed
    }
}
