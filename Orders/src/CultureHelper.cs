using System.Globalization;

namespace Orders
{
    public static class CultureHelper
    {
        /// <summary>
        /// Prices, dates and times are shown in US English whatever the device's language.
        /// </summary>
        public static void InitializeCultureSettings()
        {
            var culture = new CultureInfo("en-US");
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            CultureInfo.CurrentCulture = culture;
            CultureInfo.CurrentUICulture = culture;
            CultureChangeNotifier.Notify(culture);
        }
    }
}
