// Stand-in for UXDivers.Grial: turns the values Grial's extensions compute (often strings such as
// '-1', 'AspectFill', 'StartAndExpand' or '147,16,147,6') into the type of the target property.
// A double becomes a GridLength through its implicit operator.
using System;
using System.Globalization;
using System.Reflection;
using Xamarin.Forms;

namespace UXDivers.Grial
{
    internal static class ValueConversion
    {
        public static object To(object value, Type type)
        {
            if (value == null || type == null || type == typeof(object) || type.IsInstanceOfType(value))
                return value;
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (value is string text)
            {
                if (type.IsEnum)
                    return Enum.Parse(type, text);
                var converter = type.GetCustomAttribute<Xamarin.Forms.TypeConverterAttribute>();
                if (converter != null)
                {
                    var typeConverter = (Xamarin.Forms.TypeConverter)Activator.CreateInstance(Type.GetType(converter.ConverterTypeName, true));
                    return typeConverter.ConvertFromInvariantString(text);
                }
            }
            if (value is IConvertible && (type.IsPrimitive || type == typeof(decimal) || type == typeof(string)))
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            var implicitOperator = type.GetMethod("op_Implicit", new[] { value.GetType() });
            if (implicitOperator != null && implicitOperator.ReturnType == type)
                return implicitOperator.Invoke(null, new[] { value });
            return value;
        }
    }
}
