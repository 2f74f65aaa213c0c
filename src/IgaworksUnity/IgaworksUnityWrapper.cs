/*
 * A static facade that forwards analytics, session, purchase, push and popup calls from game code
 * to the IGAWorks Android and iOS plugin classes. Every method except setTargetingData returns at
 * once in the China build, so none of those calls reach either plugin there. InitPlugin must run
 * first: it starts the Android plugin, starts the iOS core with the key pair read from
 * SystemOption, and then starts the application session. Some calls reach only the Android plugin,
 * such as application start, session start and end, and LiveOps resume. Calls that reach both
 * platforms send the same arguments to each, except where noted.
 */
using UnityEngine;
using System;

namespace IgaworksUnity {

public class IgaworksUnityWrapper {

        #region IgaworksUnity Common interface
        public static class Common
        {
		     /// <summary>
		     /// After setting up both plugins, this calls startApplication itself, so a caller that
		     /// only runs InitPlugin still gets the Android application start.
		     /// </summary>
		     public static void InitPlugin()
            {
                if (Melvator.SystemOption.IsChinaBuild)
                    return;
                IgaworksUnityAOS.IgaworksUnityPluginAOS.InitPlugin();

                String IGAWORKS_IOS_KEY, IGAWORKS_IOS_SECRET;
                // Both values come back through out parameters and go to the iOS core unchanged.
                // The third argument to that call is always false.
                Melvator.SystemOption.GetIgaworksIOSKey(out IGAWORKS_IOS_KEY, out IGAWORKS_IOS_SECRET);

                IgaworksUnityIOS.IgaworksCorePluginIOS.IgaworksCoreWithAppKey(IGAWORKS_IOS_KEY,
                                                                              IGAWORKS_IOS_SECRET,
                                                                              false);
   
     
                startApplication();
            }
            /// <summary>
            /// This reaches only the Android plugin. The iOS side gets no matching call here.
            /// </summary>
            public static void startApplication()
            {
                if (Melvator.SystemOption.IsChinaBuild)
                    return;
                IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.startApplication();
            }
            public static void startApplication(String IMEI)
            {
            }
            /// <summary>
            /// Both this and endSession go only to the Android plugin, and neither call is paired
            /// or counted here.
            /// </summary>
            public static void startSession()
            {
                if (Melvator.SystemOption.IsChinaBuild)
                    return;
                IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.startSession();
            }
            public static void endSession() {
                if (Melvator.SystemOption.IsChinaBuild)
                    return;
                IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.endSession();            
            }
            /// <summary>
            /// The same id goes to the Android plugin and to the iOS core plugin.
            /// </summary>
            public static void setUserId(String userId) {
                if (Melvator.SystemOption.IsChinaBuild)
                    return;
                IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.setUserId(userId);
                IgaworksUnityIOS.IgaworksCorePluginIOS.SetUserId(userId);
            }                                   
        }

        public static class Adbrix {
            /// <summary>
            /// Each event is sent by name to the Android AdBrix plugin and to the iOS AdBrix
            /// plugin. The overloads that take a param use the iOS WithParam variants.
            /// </summary>
            public static void firstTimeExperience(String name)
            {
                if (Melvator.SystemOption.IsChinaBuild)
                    return;
                IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.firstTimeExperience(name);
                IgaworksUnityIOS.AdBrixPluginIOS.FirstTimeExperience(name);
            }
            public static void firstTimeExperience(String name, String param)
            {
                if (Melvator.SystemOption.IsChinaBuild)
                    return;
                IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.firstTimeExperience(name, param);
                IgaworksUnityIOS.AdBrixPluginIOS.FirstTimeExperienceWithParam(name, param);
            }
            public static void retention(String name)
            {
                if (Melvator.SystemOption.IsChinaBuild)
                    return;
                IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.retention(name);
                IgaworksUnityIOS.AdBrixPluginIOS.Retention(name);
            }
            public static void retention(String name, String param)
            {
                if (Melvator.SystemOption.IsChinaBuild)
                    return;
                IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.retention(name, param);
                IgaworksUnityIOS.AdBrixPluginIOS.RetentionWithParam(name,param);
            }
            /// <summary>
            /// This only forwards the item name. No price or quantity is passed.
            /// </summary>
            public static void buy(String name)
            {
                if (Melvator.SystemOption.IsChinaBuild)
                    return;
                IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.buy(name);
                IgaworksUnityIOS.AdBrixPluginIOS.Buy(name);
            }            

        }


        #endregion

        #region IgaworksUnity Live Ops Interface......
        public static class LiveOps {

            /// <summary>
            /// On iOS, this initialization is the push setup call.
            /// </summary>
            public static void initialize() {
                if (Melvator.SystemOption.IsChinaBuild)
                    return;
                IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.initialize();
                IgaworksUnityIOS.LiveOpsPluginIOS.LiveOpsInitPush();
            }
            /// <summary>
            /// This reaches only the Android plugin.
            /// </summary>
            public static void resume() {
                if (Melvator.SystemOption.IsChinaBuild)
                    return;
                IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.resume();
            }
            /// <summary>
            /// On iOS, this flag turns remote push on or off.
            /// </summary>
            public static void enableService(bool enable) {
                if (Melvator.SystemOption.IsChinaBuild)
                    return;
                IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.enableService(enable);
                IgaworksUnityIOS.LiveOpsPluginIOS.LiveOpsSetRemotePushEnable(enable);
            }   
            /// <summary>
            /// This only requests popup resources. showPopUp displays them for a given space key.
            /// </summary>
            public static void requestPopupResource() {
                if (Melvator.SystemOption.IsChinaBuild)
                    return;
                IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.requestPopupResource();
                IgaworksUnityIOS.LiveOpsPluginIOS.LiveOpsPopupGetPopups();
            }
             // AdBrix Popup
            public static void showPopUp(String spaceKey) {
                if (Melvator.SystemOption.IsChinaBuild)
                    return;
                IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.showPopUp(spaceKey);
                IgaworksUnityIOS.LiveOpsPluginIOS.LiveOpsPopupShowPopups(spaceKey);
            }
            /// <summary>
            /// This has no China-build check, so it forwards in every build. The iOS method
            /// receives locale first and userGroup second, the reverse of this method's parameter
            /// order.
            /// </summary>
            public static void setTargetingData(String userGroup, String locale) { 
                IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.setTargetingData(userGroup, locale);
                IgaworksUnityIOS.LiveOpsPluginIOS.LiveOpsSetTargetingStringData(locale, userGroup);
            }             
        }
        #endregion       

}

}
