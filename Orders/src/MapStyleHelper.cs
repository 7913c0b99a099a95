/*
 * Loads a map style from a JSON resource embedded in the app assembly, choosing the Android or iOS
 * variant by runtime platform.
 */
using System.IO;
using System.Reflection;
using Xamarin.Forms;

namespace Orders
{
    public static class MapStyleHelper
    {
        public static MapStyle GetStyle(string name)
        {
            var assembly = typeof(App).GetTypeInfo().Assembly;
            var platform = Device.RuntimePlatform == "Android" ? "droid" : "ios";
            // Any platform other than Android gets the ios file; name "Night" on Android reads
            // Orders.Styles.Map.NightMapStyle.droid.json.
            var stream = assembly.GetManifestResourceStream("Orders.Styles.Map." + name + "MapStyle." + platform + ".json");

            var styleJson = string.Empty;
            using (var reader = new StreamReader(stream))
            {
                styleJson = reader.ReadToEnd();
            }

            return MapStyle.FromJson(styleJson);
        }
    }
}
