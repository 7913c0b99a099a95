/// <summary>
/// Lists payment card brands, numbered from 1 with no zero member.
/// </summary>
public enum CardLogo
{
    VISA = 1,
    MASTERCARD = 2,
    AMEX = 3,
    DISCOVER = 4,
    DINERS = 5,
    STOREDVALUE = 6,
    OTHER = 7,
    JCB = 8,
    CARTEBLANCHE = 9,
    INTERAC = 10,
    UNIONPAY = 11
}
