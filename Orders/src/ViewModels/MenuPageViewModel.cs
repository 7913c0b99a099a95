/*
 * Two menu-page enums: the location permission choice and the kind of menu badge.
 */
namespace Orders.ViewModels
{
    public enum LocationOption
    {
        NotGranted,
        Granted,
        TypeAddress
    }

    public enum MenuBadgeType
    {
        None,
        PendingOrders,
        Notifications
    }
}
