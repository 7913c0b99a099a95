/*
 * Lists the ordering channels an application can run as, each with an explicit numeric value.
 */
namespace Shared
{

    public enum ApplicationType
    {
        None = 0,
        DiningRoom = 2,
        QRDineIn = 3,
        FrontCounter = 8,

        WebOrder = 10,
        CallCenter = 11,
        PhoneOrder = 12,

        MobileOrder = 15
    }
}
