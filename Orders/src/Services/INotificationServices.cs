/*
 * Platform notification permission: read the current status or ask for authorization;
 * NotDetermined, value 0, is the enum default.
 */
using System.Threading.Tasks;

namespace Orders.Services
{
    public enum NotificationStatus
    {
        NotDetermined,
        Denied,
        Authorized
    }

    public interface INotificationServices
    {
        Task<NotificationStatus> RegisteredForNotifications();


        Task<bool> RequestAuthorizationForNotifications();
    }
}
