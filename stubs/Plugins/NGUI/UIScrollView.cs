// Stand-in for NGUI's UIScrollView: the clipped view that its content scrolls in; there is no screen to scroll, so it only keeps where it started.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    [SerializeField] bool mStartKept;
    [SerializeField] Vector3 mStart;

    void Awake()
    {
        mStartKept = true;
        mStart = transform.localPosition;
    }

    /// Scrolls back to where the view started.
    public void ResetPosition()
    {
        if (mStartKept) transform.localPosition = mStart;
    }

    /// Scrolls the view by the given amount.
    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
    }

    /// Brings scroll bars in line with the content; a view without scroll bars has nothing to update.
    public void UpdatePosition()
    {
    }
}
