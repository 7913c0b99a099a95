// Stand-in for Xamarin.Essentials' Preferences and SecureStorage. Values are kept in JSON files
// in the stand-in device's folder: $ORDERS_DEVICE_DIR if set, else "OrdersDevice" under the
// user's local application data. (SecureStorage is not encrypted on the stand-in device.)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private const string FileName = "preferences.json";

        public static string Get(string key, string defaultValue)
        {
            return DeviceStorage.Read(FileName).TryGetValue(key, out var value) ? value : defaultValue;
        }

        public static int Get(string key, int defaultValue)
        {
            return DeviceStorage.Read(FileName).TryGetValue(key, out var value) &&
                int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number)
                ? number
                : defaultValue;
        }

        public static void Set(string key, string value)
        {
            // As on a device, storing null removes the key.
            DeviceStorage.Update(FileName, values =>
            {
                if (value == null)
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = value;
                }
            });
        }

        public static void Set(string key, int value)
        {
            Set(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public static void Remove(string key)
        {
            DeviceStorage.Update(FileName, values => values.Remove(key));
        }
    }

    public static class SecureStorage
    {
        private const string FileName = "secure_storage.json";

        public static Task<string> GetAsync(string key)
        {
            return Task.FromResult(DeviceStorage.Read(FileName).TryGetValue(key, out var value) ? value : null);
        }

        public static Task SetAsync(string key, string value)
        {
            // A null value is written to the file here, whereas SecureStorage.SetAsync in
            // Xamarin.Essentials throws ArgumentNullException for a null value.
            DeviceStorage.Update(FileName, values => values[key] = value);
            return Task.CompletedTask;
        }
    }

    internal static class DeviceStorage
    {
        private static readonly object Gate = new object();

        public static string Folder
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("ORDERS_DEVICE_DIR");
                return string.IsNullOrEmpty(folder)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "OrdersDevice")
                    : folder;
            }
        }

        public static Dictionary<string, string> Read(string fileName)
        {
            lock (Gate)
            {
                var path = Path.Combine(Folder, fileName);
                return File.Exists(path)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
                    : new Dictionary<string, string>();
            }
        }

        public static void Update(string fileName, Action<Dictionary<string, string>> change)
        {
            lock (Gate)
            {
                var values = Read(fileName);
                change(values);
                Directory.CreateDirectory(Folder);
                File.WriteAllText(Path.Combine(Folder, fileName),
                    JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
            }
        }
    }
}
