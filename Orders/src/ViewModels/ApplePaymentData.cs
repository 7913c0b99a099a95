/*
 * Apple payment result built through three factories. Only Ok fills Token and the billing and
 * shipping addresses; Error and Canceled set just Result and Message, so those three stay null.
 */
namespace Orders.ViewModels
{
    public class ApplePaymentData : MobilePaymentData
    {
        public static ApplePaymentData Ok(string token, string billingAddress, string shippingAddress)
        {
            return new ApplePaymentData()
            {
                BillingAddress = billingAddress,
                ShippingAddress = shippingAddress,
                Token = token,
                Result = MobilePaymentResult.Ok
            };
        }

        /// <summary>
        /// Only Result and Message are set, so callers should check Result before reading Token.
        /// </summary>
        public static ApplePaymentData Error(string message)
        {
            return new ApplePaymentData()
            {
                Result = MobilePaymentResult.Error,
                Message = message
            };
        }

        /// <summary>
        /// Same shape as Error, with a Canceled result so callers can tell a user cancel apart from
        /// a failure.
        /// </summary>
        public static ApplePaymentData Canceled(string message)
        {
            return new ApplePaymentData()
            {
                Result = MobilePaymentResult.Canceled,
                Message = message
            };
        }

        public string BillingAddress { get; set; }

        public string ShippingAddress { get; set; }
    }
}
