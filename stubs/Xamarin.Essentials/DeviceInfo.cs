// Stand-in for Xamarin.Essentials' device and app information: the values of the stand-in
// device, an Android phone (a tablet when $ORDERS_DEVICE_IDIOM is Tablet) run as a virtual
// device, with this build of the app.
using System;

namespace Xamarin.Essentials
{
    public readonly struct DevicePlatform
    {
        private readonly string _name;

        private DevicePlatform(string name)
        {
            _name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public override string ToString() => _name ?? string.Empty;
    }

    public readonly struct DeviceIdiom
    {
        private readonly string _name;

        private DeviceIdiom(string name)
        {
            _name = name;
        }

        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");

        public static DeviceIdiom Tablet { get; } = new DeviceIdiom("Tablet");

        public override string ToString() => _name ?? string.Empty;
    }

    public enum DeviceType
    {
        Unknown,
        Physical,
        Virtual
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// Apart from Idiom, each value in this stub is fixed, where Xamarin.Essentials reads it
        /// from the running device.
        /// </summary>
        public static string Model => "Orders Host";

        public static string Manufacturer => "Orders";

        public static string Name => "Stand-in phone";

        public static string VersionString => "11";

        public static DevicePlatform Platform => DevicePlatform.Android;

        public static DeviceIdiom Idiom =>
            string.Equals(Environment.GetEnvironmentVariable("ORDERS_DEVICE_IDIOM"), "Tablet", StringComparison.OrdinalIgnoreCase) ? DeviceIdiom.Tablet : DeviceIdiom.Phone;

        public static DeviceType DeviceType => DeviceType.Virtual;
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; }

        public double Height { get; }
    }

    public static class DeviceDisplay
    {
        /// <summary>
        /// Xamarin.Essentials' DisplayInfo also gives density, orientation and rotation; this stub
        /// has only a fixed size.
        /// </summary>
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 2340);
    }

    public static class AppInfo
    {
        public static string Name => "Orders";

        public static string VersionString => "1.0.0";

        public static string BuildString => "1";
    }

    public static class VersionTracking
    {
        public static string CurrentVersion => AppInfo.VersionString;

        public static string CurrentBuild => AppInfo.BuildString;
    }
}
