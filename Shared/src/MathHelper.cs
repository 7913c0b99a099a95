using System;

namespace Shared
{
	/// <summary>
	/// Math helper.
	/// </summary>
	public static class MathHelper
	{
		/// <summary>
		/// Rounds up since 6.1.5.
		/// </summary>
		/// <param name="value">Value.</param>
		/// <param name="places">Places.</param>
		public static decimal RoundUp(decimal value, int places)
		{
			// Math.Pow runs in double and is cast to decimal. RoundUp(1.231, 2) is 1.24. Ceiling
			// moves toward positive infinity, so RoundUp(-1.239, 2) is -1.23.
			var multiplier = (decimal)Math.Pow(10, places);
			return Math.Ceiling(value * multiplier) / multiplier;
		}

		/// <summary>
		/// Rounds down since 6.1.5.
		/// </summary>
		/// <param name="value">Value.</param>
		/// <param name="places">Places.</param>
		public static decimal RoundDown(decimal value, int places)
		{
			// RoundDown(1.239, 2) is 1.23, and RoundDown(-1.231, 2) is -1.24.
			var multiplier = (decimal)Math.Pow(10, places);
			return Math.Floor(value * multiplier) / multiplier;
		}
	}
}
