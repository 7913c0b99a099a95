// Stand-in for Xamarin.Essentials' Geolocation and Geocoding. The stand-in device's position is
// $ORDERS_DEVICE_LOCATION, "latitude,longitude"; unset, it has no fix and locations come back null
// (as Essentials answers when no location is available). It has no geocoding service: reverse
// geocoding finds no placemarks.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Geolocation
    {
        public static Task<Location> GetLastKnownLocationAsync()
        {
            return GetLocationAsync();
        }

        public static Task<Location> GetLocationAsync()
        {
            var position = Environment.GetEnvironmentVariable("ORDERS_DEVICE_LOCATION")?.Split(',', StringSplitOptions.RemoveEmptyEntries)
                .Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            return Task.FromResult(position?.Length == 2 ? new Location(position[0], position[1]) : null);
        }
    }

    public static class Geocoding
    {
        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(Location location)
        {
            return Task.FromResult(Enumerable.Empty<Placemark>());
        }
    }
}
