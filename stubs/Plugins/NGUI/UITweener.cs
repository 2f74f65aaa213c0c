// Stand-in for NGUI's UITweener: the base of the tweens; an enabled tween waits out its delay, jumps to its end in the next frame's Update and then fires onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style { Once, Loop, PingPong }

    public Style style = Style.Once;
    public float delay;
    public float duration = 1f;
    public int tweenGroup;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    [SerializeField] bool mForward = true;
    [SerializeField] float mFactor;
    bool mStarted;
    float mStartTime;

    public void PlayForward() { Play(true); }
    public void PlayReverse() { Play(false); }

    public void Play(bool forward)
    {
        mForward = forward;
        mStarted = false;
        enabled = true;
    }

    /// Plays back toward the start when the tween has moved away from it, else forward.
    public void Toggle()
    {
        Play(mFactor <= 0f);
    }

    /// Puts the target back where the current direction starts.
    public void ResetToBeginning()
    {
        Sample(mForward ? 0f : 1f, false);
    }

    /// Sets the target to the point of the tween at factor, 0 being from and 1 being to.
    public void Sample(float factor, bool isFinished)
    {
        mFactor = Mathf.Clamp01(factor);
        OnUpdate(mFactor, isFinished);
    }

    public void AddOnFinished(EventDelegate.Callback del) { EventDelegate.Add(onFinished, del); }
    public void AddOnFinished(EventDelegate del) { onFinished.Add(del); }

    protected abstract void OnUpdate(float factor, bool isFinished);

    /// After the delay jumps to the end; a one-time tween then stops and fires onFinished, a looping one stays at its end.
    void Update()
    {
        if (!mStarted) { mStarted = true; mStartTime = Time.time + delay; }
        if (Time.time < mStartTime) return;
        Sample(mForward ? 1f : 0f, true);
        if (style != Style.Once) return;
        enabled = false;
        mStarted = false;
        EventDelegate.Execute(onFinished);
    }
}
