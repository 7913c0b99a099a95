using System;
using System.Globalization;
using Xamarin.Forms;

namespace Orders
{
    /// <summary>
    /// Gives EmptyValue for a null or empty string, NotEmptyValue for any other string and
    /// OtherValue for a value that is not a string.
    /// </summary>
    public class StringToObjectConverter<T> : IValueConverter
    {
        public T EmptyValue { get; set; }

        public T NotEmptyValue { get; set; }

        public T OtherValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value is string)
            {
                return string.IsNullOrEmpty((string)value) ? EmptyValue : NotEmptyValue;
            }

            return OtherValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// The converter with values of any type (for XAML without x:TypeArguments).
    /// </summary>
    public class StringToObjectConverter : StringToObjectConverter<object>
    {
    }
}
