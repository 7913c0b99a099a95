// Stand-in for Xamarin.Essentials' calls that hand over to the device (browser, maps app,
// vibration, main thread). The stand-in device has no other apps, so opening a page or a map
// is printed, as is a vibration.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public static class Browser
    {
        public static Task OpenAsync(string uri)
        {
            Console.WriteLine($"[browser] {uri}");
            return Task.CompletedTask;
        }
    }

    public class MapLaunchOptions
    {
        public string Name { get; set; }
    }

    public static class Map
    {
        public static Task OpenAsync(Placemark placemark, MapLaunchOptions options)
        {
            var location = placemark.Location;
            Console.WriteLine($"[map] {options?.Name}: {placemark.Thoroughfare}, {placemark.CountryName}" +
                (location == null ? string.Empty : $" ({location.Latitude}, {location.Longitude})"));
            return Task.CompletedTask;
        }
    }

    public static class Vibration
    {
        public static void Vibrate()
        {
            Console.WriteLine("[vibration]");
        }
    }

    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action)
        {
            Device.BeginInvokeOnMainThread(action);
        }
    }
}
