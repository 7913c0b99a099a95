/*
 * Payment method codes with explicit values that are not contiguous. Casting an unlisted int, such
 * as 3, to this type still succeeds but gives an unnamed value.
 */
namespace Orders.ViewModels
{
    public enum PaymentMethodType
    {
        None = 0,
        CashMethod = 2,
        CardMethod = 6,
        GiftCardMethod = 13,
        CustomerCredit = 14,
        HouseMethod = 15,
        SavedPaymentMethod = 16,
        ApplePayMethod = 17,
        GooglePayMethod = 18,
        MobilePayMethod = 19,
        HostedPayment = 20
    }
}
