// Stand-in for OneSignalSDK.Xamarin (push notifications). The stand-in device has no push
// service: the permission prompt answers "not granted", there is no subscription (no user id or
// push token), and no notification is ever opened. Tags are kept on the device.
using System.Collections.Generic;
using System.Threading.Tasks;
using OneSignalSDK.Xamarin.Core;

namespace OneSignalSDK.Xamarin
{
    public static class OneSignal
    {
        public static OneSignalImplementation Default { get; } = new OneSignalImplementation();
    }
}

namespace OneSignalSDK.Xamarin.Core
{
    public delegate void NotificationOpenedDelegate(NotificationOpenedResult result);

    public class OneSignalImplementation
    {
        private readonly Dictionary<string, string> _tags = new Dictionary<string, string>();

        private string _appId;

        // No notification is ever opened on the stand-in device, so this is never raised.
#pragma warning disable CS0067
        public event NotificationOpenedDelegate NotificationOpened;
#pragma warning restore CS0067

        public PushSubscriptionState PushSubscriptionState { get; } = new PushSubscriptionState();

        public void Initialize(string appId)
        {
            _appId = appId;
        }

        public Task<bool> PromptForPushNotificationsWithUserResponse()
        {
            return Task.FromResult(false);
        }

        public Task<bool> SendTag(string key, string value)
        {
            lock (_tags)
            {
                _tags[key] = value;
            }

            return Task.FromResult(true);
        }
    }

    public class PushSubscriptionState
    {
        public string userId { get; }

        public string pushToken { get; }
    }

    public class NotificationOpenedResult
    {
    }
}
