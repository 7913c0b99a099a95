using System;

namespace Orders
{
    public static class DistanceHelper
    {
        private const double EarthRadiusMiles = 3958.8;

        /// <summary>
        /// Great-circle (haversine) distance in miles, the unit the store list uses elsewhere.
        /// Note the argument order: both latitudes, then both longitudes.
        /// </summary>
        public static double Distance(double lat1, double lat2, double lon1, double lon2)
        {
            var dLat = ToRadians(lat2 - lat1);
            var dLon = ToRadians(lon2 - lon1);
            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                Math.Cos(ToRadians(lat1)) * Math.Cos(ToRadians(lat2)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);

            return EarthRadiusMiles * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        private static double ToRadians(double degrees) => degrees * Math.PI / 180;
    }
}
