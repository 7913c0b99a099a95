/*
 * Prism aggregator event with no payload; publishing it invokes the subscribed handlers.
 */
using Prism.Events;

namespace Orders.Services.Events
{
    public class UpdateUserConfigurationEvent : PubSubEvent
    {
    }
}
