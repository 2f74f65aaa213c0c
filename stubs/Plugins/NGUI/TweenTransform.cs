// Stand-in for NGUI's TweenTransform: moves its object from one transform's place to another's; without from, from where it stood.
using UnityEngine;

public class TweenTransform : UITweener
{
    public Transform from;
    public Transform to;

    /// <summary>
    /// Serialized, so a copy keeps its source's kept start; NGUI's own start fields are not copied.
    /// </summary>
    [SerializeField] bool mStartKept;
    [SerializeField] Vector3 mStartPos;
    [SerializeField] Quaternion mStartRot;
    [SerializeField] Vector3 mStartScale;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        if (to == null) return;
        if (from == null && !mStartKept)
        {
            mStartKept = true;
            mStartPos = transform.position;
            mStartRot = transform.rotation;
            mStartScale = transform.localScale;
        }
        transform.position = Vector3.Lerp(from != null ? from.position : mStartPos, to.position, factor);
        transform.rotation = Quaternion.Slerp(from != null ? from.rotation : mStartRot, to.rotation, factor);
        transform.localScale = Vector3.Lerp(from != null ? from.localScale : mStartScale, to.localScale, factor);
    }
}
