/*
 * Pairs an integer identifier with a Xamarin.Forms swipe direction; both stay settable after
 * construction.
 */
using Xamarin.Forms;

namespace Orders
{
    public class CloseAnimation
    {
        public CloseAnimation(int id, SwipeDirection direction)
        {
            Id = id;
            Direction = direction;
        }
        public int Id { get; set; }
        public SwipeDirection Direction { get; set; }
    }
}
