// Stand-in for Mobile Native's rate-us dialog: no one is there to tap it, so it answers "remind me
// later", the choice that changes nothing.
using System;

public class MobileNativeRateUs
{
    public MobileNativeRateUs(string title, string message)
    {
    }

    public event Action<MNDialogResult> OnComplete = delegate { };

    public void SetAppleId(string appleId)
    {
    }

    public void SetAndroidAppUrl(string url)
    {
    }

    public void SetFeedbackUrl(string url)
    {
    }

    public void Start()
    {
        OnComplete(MNDialogResult.REMIND);
    }
}
