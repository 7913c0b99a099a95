/*
 * Fields shared by the Apple and Google payment results. Their factories set Result, Message and,
 * on success, Token.
 */
namespace Orders.ViewModels
{
    public class MobilePaymentData
    {
        public MobilePaymentResult Result { get; set; }

        public string Message { get; set; }

        public string Description { get; set; }

        public string Token { get; set; }

        public decimal Amount { get; set; }
    }
}
