using System;
using System.Linq;
using System.Threading.Tasks;
using Shared;
using Xamarin.Essentials;

namespace Orders
{
    public static class LocationHelper
    {
        /// <summary>
        /// The device location: the last known fix, else a new one. Null when the device has none
        /// or location is not allowed.
        /// </summary>
        public static async Task<Location> GetUserLocation()
        {
            try
            {
                return await Geolocation.GetLastKnownLocationAsync() ?? await Geolocation.GetLocationAsync();
            }
            catch (Exception ex)
            {
                CrashesHelper.TrackError(ex);
                return null;
            }
        }

        /// <summary>
        /// The street address at a location (reverse geocoding), as a delivery address whose
        /// StreetAddress is "number street". Null when no placemark is found.
        /// </summary>
        public static async Task<DeliveryAddress> GetInverseGeolocation(Location location)
        {
            try
            {
                var placemark = (await Geocoding.GetPlacemarksAsync(location))?.FirstOrDefault();
                if (placemark == null)
                {
                    return null;
                }

                return new DeliveryAddress
                {
                    StreetAddress = $"{placemark.SubThoroughfare} {placemark.Thoroughfare}".Trim(),
                    City = placemark.Locality,
                    PostalZip = placemark.PostalCode,
                    StateName = placemark.AdminArea,
                    CountryName = placemark.CountryName,
                    Position = placemark.Location ?? location
                };
            }
            catch (Exception ex)
            {
                CrashesHelper.TrackError(ex);
                return null;
            }
        }
    }
}
