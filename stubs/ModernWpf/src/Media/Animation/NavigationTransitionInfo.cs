// Stand-in for ModernWpf's navigation transitions (outside code, not served here): the Frame stand-in
// shows new content at once, so these only name the transition asked for.
namespace ModernWpf.Media.Animation
{
    public abstract class NavigationTransitionInfo
    {
    }

    public class DrillInNavigationTransitionInfo : NavigationTransitionInfo
    {
    }
}
