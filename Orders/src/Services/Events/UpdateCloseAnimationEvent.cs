/*
 * Prism aggregator event that carries a CloseAnimation value from publishers to subscribers.
 */
using Prism.Events;

namespace Orders.Services.Events
{
    public class UpdateCloseAnimationEvent : PubSubEvent<CloseAnimation>
    {
    }
}
