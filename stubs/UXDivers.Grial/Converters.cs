// Stand-in for UXDivers.Grial's value converters BooleanToObjectConverter<T> and
// StringToObjectConverter<T>.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace UXDivers.Grial
{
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

    /// <summary>
    /// EmptyValue for a null or empty string, NotEmptyValue for other text, OtherValue for a
    /// value that is not a string.
    /// </summary>
    public class StringToObjectConverter<T> : IValueConverter
    {
        public T EmptyValue { get; set; }

        public T NotEmptyValue { get; set; }

        public T OtherValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return EmptyValue;
            if (value is string text)
                return text.Length == 0 ? EmptyValue : NotEmptyValue;
            return OtherValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
