// Stand-in for the namespace Grial.Effects.NavigationBar of UXDivers.Grial. The app only imports
// it (ProfilePage.cs) and uses nothing from it; a namespace exists only with a type in it.
namespace Grial.Effects.NavigationBar
{
    internal static class NamespaceMarker
    {
    }
}
