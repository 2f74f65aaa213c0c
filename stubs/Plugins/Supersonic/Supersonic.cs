// Stand-in for the Supersonic ads SDK: there are no ads, so the app's pauses and resumes tell it nothing.
public class Supersonic
{
    public static readonly Supersonic Agent = new Supersonic();

    public void onPause()
    {
    }

    public void onResume()
    {
    }
}
