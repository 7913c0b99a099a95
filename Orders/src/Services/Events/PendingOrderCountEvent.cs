/*
 * Prism aggregator event that publishes a single int value to its subscribers.
 */
using Prism.Events;

namespace Orders.Services.Events
{
    public class PendingOrderCountEvent:PubSubEvent<int>
    {
    }
}
