/*
 * Record of one hosted card transaction, filled by HostedPaymentViewModel from the callback's
 * key/value pairs. Text fields become empty when their key is missing, and the numeric fields
 * become 0 when their key is missing or its value does not parse.
 */
namespace Orders.ViewModels
{
    /// <summary>
    /// Most properties are read from keys of the same name. TransactionSetupId, TransactionId and
    /// NetTranId are read from keys spelled with "ID".
    /// </summary>
    public class HostedPaymentTransaction
    {
        public string HostedPaymentStatus { get; set; }
        public string TransactionSetupId { get; set; }
        public string TransactionId { get; set; }
        public int ExpressResponseCode { get; set; }
        public string ExpressResponseMessage { get; set; }
        public string CVVResponse { get; set; }
        public string LastFour { get; set; }
        public string ValidationCode { get; set; }
        public string CardLogo { get; set; }
        public decimal ApprovedAmount { get; set; }
        public int Bin { get; set; }
        public string NetTranId { get; set; }
        public string TranDT { get; set; }
        public int ProcessorTypeId { get; set; }
    }
}
