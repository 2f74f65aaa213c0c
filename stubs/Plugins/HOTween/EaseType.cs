// Stand-in for HOTween's EaseType: the easing curves a tween can name; tweens here jump to their end, so none is drawn.
namespace Holoville.HOTween
{
    public enum EaseType
    {
        Linear,
        EaseOutSine,
        EaseInCubic, EaseOutCubic,
        EaseInCirc, EaseOutCirc,
        EaseOutBounce
    }
}
