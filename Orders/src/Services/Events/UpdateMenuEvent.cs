/*
 * Prism aggregator event with no payload; subscribers learn only that it fired.
 */
using Prism.Events;

namespace Orders.Services.Events
{
    public class UpdateMenuEvent:PubSubEvent
    {
    }
}
