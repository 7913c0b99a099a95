// Stand-in for Rg.Plugins.Popup's animations: plain classes holding what the XAML sets. Nothing
// is drawn, so no animation runs.
using Rg.Plugins.Popup.Enums;

namespace Rg.Plugins.Popup.Animations
{
    public interface IPopupAnimation
    {
    }

    public class MoveAnimation : IPopupAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }

        public MoveAnimationOptions PositionOut { get; set; }
    }
}

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions
    {
        Center,
        Top,
        Bottom
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    // The app imports this namespace but calls nothing from it; this keeps the namespace present.
    internal static class NamespaceMarker
    {
    }
}
