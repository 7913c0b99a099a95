/*
 * Lists how an option covers an item; only Left and Right count as split halves.
 */
namespace Shared
{
    public enum SplitOption
    {
        Empty,
        Left,
        Whole,
        Right,
        Advanced
    }
}
