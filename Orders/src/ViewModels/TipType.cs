/*
 * Tip kinds; None, value 0, is the default.
 */
namespace Orders.ViewModels
{
    public enum TipType
    {
        None,
        Dollar,
        Percentage,
        Ahead
    }
}
