// Stand-in for NGUI's TweenPosition: tweens its object's local position.
using UnityEngine;

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    /// Plays a position tween on go from where it stands to pos.
    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition tween = NGUITools.AddMissingComponent<TweenPosition>(go);
        tween.from = go.transform.localPosition;
        tween.to = pos;
        tween.duration = duration;
        tween.style = Style.Once;
        tween.PlayForward();
        return tween;
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        transform.localPosition = Vector3.Lerp(from, to, factor);
    }
}
