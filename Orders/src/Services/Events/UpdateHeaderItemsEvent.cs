/*
 * Prism aggregator event whose publishers pass one bool value to subscribers.
 */
using Prism.Events;

namespace Orders.Services.Events
{
    public class UpdateHeaderItemsEvent:PubSubEvent<bool>
    {
    }
}
