/*
 * Settings read once from the embedded settings.json. A static JObject is parsed when the class is
 * first used, and static properties read the service keys straight from it. Instance properties
 * copy BaseUrl and two switches into settable values, so a Configuration instance can be changed
 * after it is built.
 */
using System.IO;
using Newtonsoft.Json.Linq;

namespace Orders
{
    /// <summary>
    /// The app's settings, read from settings.json, which is embedded in this assembly.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// A missing resource or invalid JSON shows up as a type initializer exception the first
        /// time Configuration is used.
        /// </summary>
        static readonly JObject Settings = Load();

        public static string AppCenterIos => (string)Settings["AppCenterIos"];
        public static string AppCenterAndroid => (string)Settings["AppCenterAndroid"];
        public static string OneSignalIdentifer => (string)Settings["OneSignalIdentifer"];
        public static string MobileSecret => (string)Settings["MobileSecret"];

        /// <summary>
        /// These values are copied from Settings when each instance is built; setting one changes
        /// that instance only.
        /// </summary>
        public string BaseUrl { get; set; } = (string)Settings["BaseUrl"];
        public bool UseRewardProgram { get; set; } = (bool)Settings["UseRewardProgram"];
        public bool TestMode { get; set; } = (bool)Settings["TestMode"];

        static JObject Load()
        {
            // The resource name is the default namespace plus the file name, so renaming either
            // one breaks this lookup.
            using (var stream = typeof(Configuration).Assembly.GetManifestResourceStream("Orders.settings.json"))
            using (var reader = new StreamReader(stream))
                return JObject.Parse(reader.ReadToEnd());
        }
    }
}
