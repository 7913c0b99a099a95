/*
 * Lists discount result kinds, from None at zero up to OnlyValidAtMultipleLocations at seven.
 */
namespace Shared
{

    public enum DiscountResultType
    {
        None = 0,
        Apply = 1,
        NotAllow = 2,
        Wizard = 3,
        Inapplicable = 4,
        MissBuddyCard = 5,
        PromoCodeExceeded = 6,
        OnlyValidAtMultipleLocations = 7
    }
}
