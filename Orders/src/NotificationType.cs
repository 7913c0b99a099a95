/*
 * Kinds of in-app notification; Confirmation, value 0, is the default.
 */
namespace Orders
{
    public enum NotificationType
    {
        Confirmation,
        Notification,
        Success,
        Error,
        Warning,
        Delivery,
        Pickup
    }
}
