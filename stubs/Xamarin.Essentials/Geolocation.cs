// Stand-in for Xamarin.Essentials' Geolocation and Geocoding. The stand-in device has no location
// fix and no geocoding service: locations come back null (as Essentials answers when no location
// is available) and reverse geocoding finds no placemarks.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Geolocation
    {
        public static Task<Location> GetLastKnownLocationAsync()
        {
            return Task.FromResult<Location>(null);
        }

        public static Task<Location> GetLocationAsync()
        {
            return Task.FromResult<Location>(null);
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
