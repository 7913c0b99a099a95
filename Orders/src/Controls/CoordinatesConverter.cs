using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Orders
{
    /// <summary>
    /// Turns a map coordinate text "latitude,longitude" (as the API sends MapCoordinate) into a
    /// map Position, and back; a text that is not a coordinate gives null.
    /// </summary>
    public class CoordinatesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var parts = (value as string)?.Split(',');
            if (parts?.Length == 2
                && double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude)
                && double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude))
            {
                return new Position(latitude, longitude);
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Position position
                ? string.Format(CultureInfo.InvariantCulture, "{0},{1}", position.Latitude, position.Longitude)
                : null;
        }
    }
}
