using System;
using System.Globalization;
using Xamarin.Forms;

namespace Shared
{
	/// <summary>
	/// Converter that handles the type of Rule to display the correct template of it
	/// </summary>
	public class StringToControlTemplateConverter : IValueConverter
	{
		/// <summary>
		/// Gets or sets the value1.
		/// </summary>
		/// <value>The value1.</value>
		public string Value1 { get; set; }

		/// <summary>
		/// Gets or sets the template1.
		/// </summary>
		/// <value>The template1.</value>
		public ControlTemplate Template1 { get; set; }

		/// <summary>
		/// Gets or sets the value2.
		/// </summary>
		/// <value>The value2.</value>
		public string Value2 { get; set; }

		/// <summary>
		/// Gets or sets the template2.
		/// </summary>
		/// <value>The template2.</value>
		public ControlTemplate Template2 { get; set; }

		/// <summary>
		/// Gets or sets the value3.
		/// </summary>
		/// <value>The value3.</value>
		public string Value3 { get; set; }

		/// <summary>
		/// Gets or sets the template3.
		/// </summary>
		/// <value>The template3.</value>
		public ControlTemplate Template3 { get; set; }

		/// <summary>
		/// Gets or sets the value4.
		/// </summary>
		/// <value>The value4.</value>
		public string Value4 { get; set; }

		/// <summary>
		/// Gets or sets the template4.
		/// </summary>
		/// <value>The template4.</value>
		public ControlTemplate Template4 { get; set; }

		/// <summary>
		/// Gets or sets the value5.
		/// </summary>
		/// <value>The value5.</value>
		public string Value5 { get; set; }

		/// <summary>
		/// Gets or sets the template5.
		/// </summary>
		/// <value>The template5.</value>
		public ControlTemplate Template5 { get; set; }

		/// <summary>
		/// Gets or sets the value6.
		/// </summary>
		/// <value>The value6.</value>
		public string Value6 { get; set; }

		/// <summary>
		/// Gets or sets the template6.
		/// </summary>
		/// <value>The template6.</value>
		public ControlTemplate Template6 { get; set; }

		/// <summary>
		/// Gets or sets the other template.
		/// </summary>
		/// <value>The other template.</value>
		public ControlTemplate OtherTemplate { get; set; }

		/// <summary>
		/// Converts the string value to control template.
		/// </summary>
		/// <returns>The control template converted.</returns>
		/// <param name="value">Value.</param>
		/// <param name="targetType">Target type.</param>
		/// <param name="parameter">Parameter.</param>
		/// <param name="culture">Culture.</param>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Null, empty and non-string values all fall back to OtherTemplate.
			if (value == null)
			{
				return OtherTemplate;
			}

			if (value is string valueString && !string.IsNullOrEmpty(valueString))
			{
				// Values are compared case-insensitively in order 1 to 6, and the first match
				// wins, so a repeated value picks the lower number. An unset value is null and
				// never matches. A matched slot returns its template even when that template is
				// unset.
				if (string.Equals(valueString, Value1, StringComparison.InvariantCultureIgnoreCase))
				{
					return Template1;
				}
				if (string.Equals(valueString, Value2, StringComparison.InvariantCultureIgnoreCase))
				{
					return Template2;
				}
				if (string.Equals(valueString, Value3, StringComparison.InvariantCultureIgnoreCase))
				{
					return Template3;
				}
				if (string.Equals(valueString, Value4, StringComparison.InvariantCultureIgnoreCase))
				{
					return Template4;
				}
				if (string.Equals(valueString, Value5, StringComparison.InvariantCultureIgnoreCase))
				{
					return Template5;
				}
				if (string.Equals(valueString, Value6, StringComparison.InvariantCultureIgnoreCase))
				{
					return Template6;
				}
			}
			// Reached when no value matched.
			return OtherTemplate;
		}

		/// <summary>
		/// Converting back is not supported.
		/// </summary>
		/// <param name="value">Value.</param>
		/// <param name="targetType">Target type.</param>
		/// <param name="parameter">Parameter.</param>
		/// <param name="culture">Culture.</param>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// One-way only: a two-way binding through this converter throws on write-back.
			throw new NotSupportedException();
		}
	}
}
