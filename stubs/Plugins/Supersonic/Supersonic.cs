// Stand-in for the Supersonic ads SDK: there are no ads, so no rewarded video is ever ready, and the
// app's pauses and resumes tell it nothing.
public class Supersonic
{
    public static readonly Supersonic Agent = new Supersonic();

    public void onPause()
    {
    }

    public void onResume()
    {
    }

    /// A rewarded video ready to be shown: never.
    public bool HasRewardedVideo()
    {
        return false;
    }

    /// Shows the rewarded video, then tells whether it was watched to the end; with none, it closes unwatched.
    public void ShowRewardedVideo(System.Action<bool> closed)
    {
        closed(false);
    }
}
