/*
 * Holds card-terminal response data as plain settable properties and derives a few values from it.
 * GenericVTPResponse nests Card and Host, decides Successed from Host codes that differ by
 * platform, parses Amount from the ApprovedAmount string and prints itself as indented JSON. Host
 * and GenericVXPResponse join separate date and time strings into one display string in the same
 * way.
 */
namespace Shared
{
    public class GenericVTPResponse
    {
        public string ApprovedAmount { get; set; }

        public string AuthorizationMode { get; set; }

        public string BalanceAmount { get; set; }

        public string CardHolderVerificationMethod { get; set; }

        public string CashbackAmount { get; set; }

        public Card Card { get; set; }

        public Host Host { get; set; }

        public string PaymentType { get; set; }

        public string ReferenceNumber { get; set; }

        public string TransactionStatus { get; set; }

        public string TipAmount { get; set; }

        public bool WasPinVerified { get; set; }

        public bool WasProcessedOnline { get; set; }

        public bool WasTransactionStored { get; set; }

        public bool IsVoided { get; set; }

        /// <summary>
        /// On iOS, success means Host.ExpressResponseCode is "0"; on every other platform it means
        /// Host.HostResponseCode is "00". A null Host never counts as success.
        /// </summary>
        public bool Successed
        {
            get
            {
                if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                    return Host != null && Host.ExpressResponseCode == "0";

                return Host != null && Host.HostResponseCode == "00";
            }
        }

        /// <summary>
        /// Parsed on every read with decimal.Parse and the current culture. A null ApprovedAmount
        /// throws ArgumentNullException, and non-numeric text throws FormatException.
        /// </summary>
        public decimal Amount
        {
           get => decimal.Parse(ApprovedAmount);
        }

        /// <summary>
        /// Serializes every public property, computed ones included, and skips reference loops.
        /// </summary>
        public override string ToString()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented, new Newtonsoft.Json.JsonSerializerSettings { ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore });
        }
    }

    public class Host
    {
        public string ApprovalNumber { get; set; }

        public string ExpressResponseCode { get; set; }

        public string ExpressResponseMessage { get; set; }

        public string ExpressTransactionDate { get; set; }

        public string ExpressTransactionTime { get; set; }

        public string HostResponseCode { get; set; }

        public string ProcessorName { get; set; }

        public string TransactionID { get; set; }

        /// <summary>
        /// Inserts "/" after the 4th and 6th characters of the date and ":" after the 2nd and 4th
        /// characters of the time; the second Insert index counts the separator already added.
        /// Example: "12345678" and "123456" give "1234/56/78 12:34:56". A null or empty part gives
        /// an empty string.
        /// </summary>
        public string TransactionDateTime
        {
            get
            {
                var result = string.Empty;

                if (!string.IsNullOrEmpty(ExpressTransactionDate) && !string.IsNullOrEmpty(ExpressTransactionTime))
                {
                    var date = ExpressTransactionDate.Insert(4, "/").Insert(7, "/");
                    var time = ExpressTransactionTime.Insert(2, ":").Insert(5, ":");

                    result = date + " " + time;
                }

                return result;
            }
        }

    }

    public class Card
    {
        public string CardHolderName { get; set; }

        public string CardLogo { get; set; }

        public string ExpirationMonth { get; set; }

        public string ExpirationYear { get; set; }

        public string MaskedAccountNumber { get; set; }

        public string EntryMode { get; set; }
    }

    /// <summary>
    /// Unlike GenericVTPResponse, Successed here is a plain stored flag and is not derived from
    /// response codes.
    /// </summary>
    public class GenericVXPResponse
    {
        public bool Successed { get; set; }

        public string ExpressResponseMessage { get; set; }

        public string ExpressTransactionDate { get; set; }

        public string ExpressTransactionTime { get; set; }

        public string ReportingID { get; set; }

        public string TransactionID { get; set; }
        public string ReferenceNumber { get; set; }
        /// <summary>
        /// Formats the same way as Host.TransactionDateTime. A date shorter than six characters or
        /// a time shorter than four makes Insert throw ArgumentOutOfRangeException.
        /// </summary>
        public string TransactionDateTime
        {
            get
            {
                var result = string.Empty;

                if (!string.IsNullOrEmpty(ExpressTransactionDate) && !string.IsNullOrEmpty(ExpressTransactionTime))
                {
                    var date = ExpressTransactionDate.Insert(4, "/").Insert(7, "/");
                    var time = ExpressTransactionTime.Insert(2, ":").Insert(5, ":");

                    result = date + " " + time;
                }

                return result;
            }
        }
    }
}
