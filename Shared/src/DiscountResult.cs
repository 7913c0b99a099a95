/*
 * Holds the outcome of a discount attempt: a result type, a user-facing message, and optionally
 * the active discount that was built.
 */
namespace Shared
{
	public class DiscountResult 
	{
		
		/// <summary>
		/// Leaves ActiveDiscount null.
		/// </summary>
		public DiscountResult(DiscountResultType result, string message)
		{
			this.Result = result;
			this.Message = message;
		}

		public DiscountResult(DiscountResultType result, string message, ActiveDiscount activeDiscount)
		{
			this.Result = result;
			this.Message = message;
			this.ActiveDiscount = activeDiscount;
		}

		public DiscountResultType Result { get; set; }
		public string Message { get; set; }
		public ActiveDiscount ActiveDiscount { get; set; }
	}
}
