// Stand-in for the Google Play Games plug-in's Achievement: what GetAchievement would report.
namespace GooglePlayGames.BasicApi
{
    public class Achievement
    {
        public bool IsIncremental { get; }
        public int CurrentSteps { get; }
    }
}
