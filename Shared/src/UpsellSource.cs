/*
 * Lists where an upsell came from, with Manual as the zero default.
 */
namespace Shared
{
        public enum UpsellSource
        {
        Manual = 0,
        CartUpSell = 1,
        DoNotForget = 2,
        HasUpSellOption = 3
        }
}
