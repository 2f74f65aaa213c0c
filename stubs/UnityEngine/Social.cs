// Part of the stand-in for the Unity engine: the Social API. Its own platform signs no one in;
// a sign-in plug-in may make itself the active platform.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public enum UserState { Online, OnlineAndAway, OnlineAndBusy, Offline, Playing }

    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        bool isFriend { get; }
        UserState state { get; }
        Texture2D image { get; }
    }

    /// <summary>
    /// Unity's ILocalUser also declares an Authenticate overload whose callback takes a bool and an
    /// error string; this stub has only the bool one.
    /// </summary>
    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        void LoadFriends(Action<bool> callback);
        IUserProfile[] friends { get; }
        bool authenticated { get; }
        bool underage { get; }
    }

    /// <summary>
    /// Unity's ISocialPlatform also declares calls for achievements, leaderboards and scores; this
    /// stub keeps only localUser and ShowAchievementsUI.
    /// </summary>
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ShowAchievementsUI();
    }

    // The engine's own platform on Android: no account is there, so sign-in fails.
    internal sealed class Local : ISocialPlatform, ILocalUser
    {
        public ILocalUser localUser { get { return this; } }
        public void ShowAchievementsUI() { }
        public void Authenticate(Action<bool> callback) { Engine.NextFrame(() => callback?.Invoke(false)); }
        public void LoadFriends(Action<bool> callback) { Engine.NextFrame(() => callback?.Invoke(false)); }
        public IUserProfile[] friends { get { return new IUserProfile[0]; } }
        public bool authenticated { get { return false; } }
        public bool underage { get { return false; } }
        public string userName { get { return ""; } }
        public string id { get { return "0"; } }
        public bool isFriend { get { return false; } }
        public UserState state { get { return UserState.Offline; } }
        public Texture2D image { get { return null; } }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static ISocialPlatform active;

        public static ISocialPlatform Active { get { return active ?? (active = new Local()); } set { active = value; } }
        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
    }
}
