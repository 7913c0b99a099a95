/*
 * Prism aggregator event whose subscribers receive an int payload on each publish.
 */
using Prism.Events;

namespace Orders.Services.Events
{
    public class NotificationCountEvent:PubSubEvent<int>
    {
    }
}
