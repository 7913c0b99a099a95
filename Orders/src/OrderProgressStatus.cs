/*
 * Order progress states; Placed (0) is the default and Unknown is 8.
 */
namespace Orders
{
    public enum OrderProgressStatus
    {
        Placed,
        InProgress,
        Held,
        Away,
        Ready,
        ReadyDineIn,
        Delivered,
        Closed,
        Unknown
    }
}
