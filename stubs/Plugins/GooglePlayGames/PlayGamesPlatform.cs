// Stand-in for the Google Play Games plug-in's PlayGamesPlatform: no Google account is on this
// machine, so its user never signs in, it holds no achievements, and no report succeeds.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform instance;

        readonly PlayGamesLocalUser user = new PlayGamesLocalUser();

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get { return instance ?? (instance = new PlayGamesPlatform()); }
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser { get { return user; } }

        public void ShowAchievementsUI()
        {
        }

        public void SignOut()
        {
        }

        public Achievement GetAchievement(string achId)
        {
            return null;
        }

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            if (callback != null)
                callback(false);
        }
    }
}
