/*
 * Card input modes; None, value 0, is the default.
 */
namespace Orders.ViewModels
{
    public enum InputMode
    {
        None,
        NonEncrypted,
        Encrypted,
        Emv,
        HostedPayment
    }
}
