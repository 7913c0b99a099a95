using System;
using System.Globalization;
using Xamarin.Forms;

namespace Shared
{
	/// <summary>
	/// Quantity to light option converter - Double to specific option (LT, XLT)
	/// </summary>
	public class QuantityToLightOptionConverter : IValueConverter
	{

		/// <summary>
		/// Converts the quantity to light option.
		/// </summary>
		/// <returns>The light option converted.</returns>
		/// <param name="value">Value.</param>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Only exact double values 0.5 and 0.25 map to labels. Other doubles print with the
			// current thread culture, not the culture argument, and non-doubles give an empty
			// string.
			if (value is double quantity)
			{
				if (quantity == .5)
				{
					return LightOptionHelper.ToEnumString(LightOption.Light);
				}

				if (quantity == .25)
				{
					return LightOptionHelper.ToEnumString(LightOption.ExtraLight);
				}

				return quantity.ToString();
			}
			return string.Empty;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
