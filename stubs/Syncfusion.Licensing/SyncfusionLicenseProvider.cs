// Stand-in for Syncfusion.Licensing. It never accepts a key: RegisterLicense keeps nothing, so
// the app stays unlicensed.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static void RegisterLicense(string licenseKey)
        {
            // No key is valid for the stand-in, so nothing is recorded.
        }
    }
}
