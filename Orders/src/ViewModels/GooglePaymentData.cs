/*
 * Google payment result, built through three factories like the Apple one, plus nested classes
 * matching the shape of the wallet's returned payment data. Ok keeps the whole result object and
 * copies the token out of it, so Token is available without walking the nested classes.
 */
using System;

namespace Orders.ViewModels
{
#pragma warning disable SA1649 // File name should match first type name
    public class GooglePaymentData : MobilePaymentData
    {
        /// <summary>
        /// Keeps the full result object for later use and copies the token out of it.
        /// </summary>
        public static GooglePaymentData Ok(GooglePaymentResultData googlePaymentResultData, string message)
        {
            return new GooglePaymentData()
            {
            GooglePaymentResultData = googlePaymentResultData,
                Message = message,
                Result = MobilePaymentResult.Ok,
                Token = googlePaymentResultData?.PaymentMethodData?.TokenizationData?.Token
            };
        }

        /// <summary>
        /// Only Result and Message are set. GooglePaymentResultData and Token stay null.
        /// </summary>
        public static GooglePaymentData Error(string message)
        {
            return new GooglePaymentData()
            {
                Result = MobilePaymentResult.Error,
                Message = message
            };
        }

        public static GooglePaymentData Canceled(string message)
        {
            return new GooglePaymentData()
            {
                Result = MobilePaymentResult.Canceled,
                Message = message
            };
        }

        public GooglePaymentResultData GooglePaymentResultData { get; set; }
    }

    /// <summary>
    /// Top level of the returned payment data: version numbers plus the paying method.
    /// </summary>
    public class GooglePaymentResultData
    {
        public int ApiVersionMinor { get; set; }

        public int ApiVersion { get; set; }

        public GooglePaymentMethodData PaymentMethodData { get; set; }
    }

    /// <summary>
    /// Describes the paying method. TokenizationData holds the token that Ok copies into Token.
    /// </summary>
    public class GooglePaymentMethodData
    {
        public string Description { get; set; }

        public GoogleTokenizationData TokenizationData { get; set; }

        public string Type { get; set; }

        public GoogleCardInfo Info { get; set; }
    }

    public class GoogleTokenizationData
    {
        public string Type { get; set; }

        public string Token { get; set; }
    }

    /// <summary>
    /// Card details shown to the user rather than the card itself.
    /// </summary>
    public class GoogleCardInfo
    {
        public string CardNetwork { get; set; }

        public string CardDetails { get; set; }
    }
}
