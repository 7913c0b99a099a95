/*
 * Carries what the custom tip popup returns: whether a value was accepted, the tip amount, and
 * whether the amount is in dollars or percent.
 */
namespace Orders.ViewModels
{
    public class CustomTipResult
    {
        public CustomTipResult(bool success, decimal value, TipType type)
        {
            Successed = success;
            Value = value;
            Type = type;
        }

        public bool Successed { get; set; }
        public decimal Value { get; set; }
        public TipType Type { get; set; }
    }
}
