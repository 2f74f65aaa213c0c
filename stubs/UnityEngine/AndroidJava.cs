// Part of the stand-in for the Unity engine: the phone's Java side. Calls do nothing and answer
// defaults, except the billing store behind the activity, which always answers "not bought", the
// storage permission, which it grants, and the picture folder, a folder under the phone's data folder.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string className;

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public void Call(string methodName, params object[] args) { BillingStore.Receive(className, methodName); }
        public T Call<T>(string methodName, params object[] args) { return default(T); }
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) { return Gallery.Receive<T>(methodName, args); }
        public T Get<T>(string fieldName) { return default(T); }
        public void Set<T>(string fieldName, T val) { }
        public T GetStatic<T>(string fieldName)
        {
            if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" && typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)new AndroidJavaObject(BillingStore.Activity);
            return default(T);
        }
        public void SetStatic<T>(string fieldName, T val) { }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    // The store the game's activity talks to: nothing can be bought. Its answers come back, a frame
    // later, as messages to the IabPlugin object, the way the phone's plug-in sends them.
    internal static class BillingStore
    {
        internal const string Activity = "com.unity3d.player.UnityPlayerActivity";
        const string NotBought = "{\"mResponse\":3,\"mMessage\":\"Billing unavailable: this store sells nothing\"}";

        public static void Receive(string className, string methodName)
        {
            if (className != Activity) return;
            switch (methodName)
            {
                case "initIab": Answer("OnInitSuccess", ""); break;
                case "purchase": Answer("OnPurchaseFailure", NotBought); break;
                case "consume": Answer("OnConsumeFailure", NotBought); break;
                // The phone grants the storage permission the profile picture picker asks for.
                case "TryToGrantExternalStoragePermission": Engine.NextFrame(() => GameObject.Find("StaticObjects")?.SendMessage("GrantPermissionSuccess", null, SendMessageOptions.DontRequireReceiver)); break;
            }
        }

        static void Answer(string method, string message)
        {
            Engine.NextFrame(() => GameObject.Find("IabPlugin")?.SendMessage(method, message, SendMessageOptions.DontRequireReceiver));
        }
    }

    // The phone's pictures: the screenshot plug-in's folder is "Pictures" under the data folder, and a
    // picture saved there is in the gallery.
    internal static class Gallery
    {
        public static T Receive<T>(string methodName, object[] args)
        {
            object answer = null;
            if (methodName == "GetPictureDirPath") answer = System.IO.Path.Combine(Application.persistentDataPath, "Pictures");
            else if (methodName == "addImageToGallery") answer = System.IO.File.Exists((string)args[0]) ? 1 : 0;
            return answer is T ? (T)answer : default(T);
        }
    }
}
