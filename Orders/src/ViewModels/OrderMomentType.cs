/*
 * Whether an order is for now or for later; Unspecified, value 0, is the default.
 */
namespace Orders.ViewModels
{
    public enum OrderMomentType
    {
        Unspecified,
        Now,
        Later
    }
}
