using System;
using System.Globalization;
using Xamarin.Forms;

namespace Orders
{
    /// <summary>
    /// Gives TrueValue for true and FalseValue for anything else; back, TrueValue gives true.
    /// </summary>
    public class BooleanToObjectConverter<T> : IValueConverter
    {
        public T TrueValue { get; set; }

        public T FalseValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? TrueValue : FalseValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, TrueValue);
        }
    }
}
