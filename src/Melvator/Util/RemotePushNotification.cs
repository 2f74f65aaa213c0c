/*
 * A lazily created singleton component that asks an Android Java class for the push registration
 * token. The Java class is named by Define.RemotePushBrokerClass.
 */
using UnityEngine;


namespace Melvator.Util
{
    public class RemotePushNotification : MonoBehaviour
    { 
        private static RemotePushNotification _instance;

        public static RemotePushNotification Instance
        {
          get 
          {
            // First looks for an existing instance in the scene. If none is found, it creates a
            // dedicated GameObject for one.
            if (!_instance)
            {
              _instance = FindObjectOfType(typeof (RemotePushNotification)) as RemotePushNotification;
              if (!_instance)
              {
                GameObject newSingleton = new GameObject();
                newSingleton.name = "RemotePushNotification";
                _instance = newSingleton.AddComponent(typeof (RemotePushNotification)) as RemotePushNotification;
                // The created instance survives scene loads. An instance found in the scene is not
                // given this treatment.
                DontDestroyOnLoad(_instance);           
              }
            }
            return _instance;
          }
        }

        public class Notification
        {
            public string Id { get; set; }
            public string Title { get; set; }
            public string Message { get; set; }
        }

        public string GetToken()
        {
            // Calls the static Java method GetToken through JNI. The using block disposes the
            // AndroidJavaClass reference after the call.
            using (AndroidJavaClass _javaClass = new AndroidJavaClass(Define.RemotePushBrokerClass))
            {
                return _javaClass.CallStatic<string>("GetToken", "YOUR_GCM_SENDER_ID");
            }
        }

        public void OnMessageReceived(string notifJson)
        {
        }
    }
    
}
