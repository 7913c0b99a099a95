/*
 * Payment processors; WorldPay is set to 3, so no member has the value 2.
 */
namespace Orders.ViewModels
{
    public enum ProcessorType
    {
        None,
        Monetra,
        WorldPay = 0x03
    }
}
