// Stand-in for the Google Play Games plug-in's local user: never signed in, with no friends.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesLocalUser : ILocalUser
    {
        /// <summary>
        /// Answers false at once, inside this call and with no sign-in attempt; the plug-in tries
        /// to sign in before it calls back.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            if (callback != null)
                callback(false);
        }

        public void LoadFriends(Action<bool> callback)
        {
            if (callback != null)
                callback(false);
        }

        public IUserProfile[] friends { get { return new IUserProfile[0]; } }
        public bool authenticated { get { return false; } }
        public bool underage { get { return false; } }
        public string userName { get { return string.Empty; } }
        public string id { get { return string.Empty; } }
        public bool isFriend { get { return false; } }
        public UserState state { get { return UserState.Offline; } }
        public Texture2D image { get { return null; } }
    }
}
