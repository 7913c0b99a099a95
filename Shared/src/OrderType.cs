/*
 * Lists order fulfilment types with explicit values; no member has value 1.
 */
namespace Shared
{
    public enum OrderType
    {
        Unspecified = 0,
        DineIn = 2,
        Delivery = 3,
        Pickup = 4,
        Wait = 5
    }
}
