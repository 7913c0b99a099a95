/*
 * Lists the kinds of address with explicit numeric values, which skip from 2 to 33.
 */
namespace Shared
{
    public enum AddressType
    {
        Undefined = 0,
        Business = 1,
        House = 2,
        ApartmentOrCondo = 33,
        HotelOrMotel = 34,
        Other = 35,
        PublicPool = 36,
        ParkCampground = 37,
        CollegeCampus = 38,
        GolfCourse = 39,
        InternationalOffice = 40
    }
}
