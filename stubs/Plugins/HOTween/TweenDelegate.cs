// Stand-in for HOTween's TweenDelegate: the callback a tween calls when it completes.
namespace Holoville.HOTween.Core
{
    public static class TweenDelegate
    {
        public delegate void TweenCallback();
    }
}
