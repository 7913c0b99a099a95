/*
 * Screen orientation choices; Unspecified is set to 0 explicitly, so it is the default.
 */
namespace Orders
{
    public enum OrientationLock
    {
        Unspecified = 0x0,
        Portrait,
        Landscape,
        ForwardLandscape,
        ReverseLandscape
    }
}
