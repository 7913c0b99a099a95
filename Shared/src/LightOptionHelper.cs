namespace Shared
{
	/// <summary>
	/// Light option helper - Extension to crate the correct convertion from 0.5 to LT and 0.25 to xLT
	/// </summary>
	public static class LightOptionHelper
	{
		/// <summary>
		/// To enum string.
		/// </summary>
		/// <returns>The enum string.</returns>
		/// <param name="lightOption">Light option.</param>
		public static string ToEnumString(this LightOption lightOption)
		{
			// Values outside these three give an empty string.
			switch (lightOption)
			{
				case LightOption.Normal:
					return "Normal";
				case LightOption.Light:
					return "Lt";
				case LightOption.ExtraLight:
					return "xLt";
			}
			return string.Empty;
		}

		/// <summary>
		/// Gets the light option.
		/// </summary>
		/// <returns>The light option.</returns>
		/// <param name="quantity">Quantity.</param>
		public static LightOption GetLightOption(double quantity)
		{
			// Uses exact equality, so 0.3 gives Normal. The converter maps the same two values.
			if (quantity == .25)
			{
				return LightOption.ExtraLight;
			}
			else if (quantity == .5)
			{
				return LightOption.Light;
			}
			return LightOption.Normal;
		}
	}
}
