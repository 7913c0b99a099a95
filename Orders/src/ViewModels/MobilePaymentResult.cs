/*
 * Outcome of a mobile payment: Ok, Canceled or Error; Ok is the default.
 */
namespace Orders.ViewModels
{
    public enum MobilePaymentResult
    {
        Ok,
        Canceled,
        Error
    }
}
