/*
 * Runs a tester panel that chooses which game server the client talks to and which guest player id
 * it logs in with, and that wipes saved prefs or cached downloads. Start builds the server table
 * and then restores the saved choice. Every later change goes through ChangeServer or ChangeUid,
 * which write the result to ObscuredPrefs and to global state (Define.GameServerURL, the social
 * plugin's saved id). The toggle callbacks and buttons are meant to be wired from NGUI. OnClose
 * flushes the prefs and hides the panel.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Facebook.Unity;
using Melvator.Farm;
using Melvator.GameAction.User;
using Melvator.Helper;
using Melvator.Helper.SDKHelper;
using Melvator.Response;
using Melvator.Social;
using Melvator.Tutorial;
using Melvator.Types;
using Melvator.UnityUtils;
using Melvator.Util;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Melvator.UI.Large
{
    public class LoginSettingUI : MonoBehaviour
    {
        public enum UidType
        {
            SDK,
            CUSTOM
        }

        enum ServerType
        {
            Dev,
            QA,
            Local,
            Auto,
            Custom
        }

        public class ServerInfo
        {
            public UIToggle Target { get; set; }
            public string URL { get; set; }
        }
        
        public class UidInfo
        {
            public UIToggle Target { get; set; }
            public string Uid { get; set; }
        }

        public class LoginTypeInfo
        {
            public UIToggle Target { get; set; }
            public string Type { get; set; }
        }

        public Title TitleUI;
        public UILabel serverUrlLabel;
        public UILabel uidLabel;
        public UIToggle ServerQABtn;
        public UIToggle ServerDevBtn;
        public UIToggle ServerLocalBtn;
        public UIToggle ServerAutoBtn;
        public UIToggle UidNewBtn;

        /// <summary>
        /// Only QA, Dev and Local have entries. ChangeServer resolves Auto and Custom without this
        /// table.
        /// </summary>
        Dictionary<ServerType, ServerInfo> ServerInfos;
        /// <summary>
        /// ChangeServer and ChangeUid do nothing until Start has set this flag, so toggle events
        /// fired while the panel is being set up are ignored.
        /// </summary>
        bool isInit;
        
        void Start()
        {
            // The flag is set before SetDefaultValue, because that method works through
            // ChangeServer and ChangeUid, which would otherwise return early.
            isInit = true;

            InitInfos();
            
            SetDefaultValue();
        }

        void InitInfos()
        {
            ServerInfos = new Dictionary<ServerType, ServerInfo>();

            ServerInfos.Add(ServerType.QA, new ServerInfo
            {
                Target = ServerQABtn,
                URL = "http://qa.example"
            });

            ServerInfos.Add(ServerType.Dev, new ServerInfo
            {
                Target = ServerDevBtn,
                URL = Version.OSType == OSType.IOS ? "http://dev.example/devios" : "http://dev.example/dev"
            });

            ServerInfos.Add(ServerType.Local, new ServerInfo
            {
                Target = ServerLocalBtn,
                URL = "http://localhost:6601"
            });
        }
        
        void SetDefaultValue()
        {
            // The saved url is matched exactly against the known servers. The first match switches
            // that toggle on and applies the server.
            var url = ObscuredPrefs.GetString("LoginServerUrl");
            var uid = SocialPlugin.CurrentSocialPlugin.GetSocialUid();

            var isCustomServer = true;

            foreach (var server in ServerInfos)
            {
                if (url.Equals(server.Value.URL))
                {
                    server.Value.Target.value = true;
                    ChangeServer(server.Key);
                    isCustomServer = false;
                    break;
                }
            }

            // A saved url that matches none of the known servers, including an empty one, is kept
            // as a Custom server.
            if (isCustomServer)
            {
                ChangeServer(ServerType.Custom, url);
            }

            // Reapplies the current guest id. ChangeUid also deletes the tutorial prefs key, so
            // simply opening the panel resets saved tutorial progress.
            ChangeUid(UidType.CUSTOM, uid);
        }
        
        void ChangeServer(ServerType serverType, string url = null)
        {
            if (isInit == false) return;

            // Auto takes the url from the title screen's server info when it has one. Otherwise
            // the url stays as passed in.
            if (serverType == ServerType.Auto)
            {
                if (TitleUI.serverInfo != null)
                {
                    url = TitleUI.serverInfo.Url;
                }
            }
            else if (serverType != ServerType.Custom)
            {
                url = ServerInfos[serverType].URL;
            }

            serverUrlLabel.text = url;

            // The url is both saved for later launches and applied right away to the global server
            // address.
            ObscuredPrefs.SetString("LoginServerUrl", url);
            Define.GameServerURL = url;

            if (serverType == ServerType.Auto)
            {
                ObscuredPrefs.SetInt("LoginInit", 0);
            }
            else
            {
                // save current set value
                ObscuredPrefs.SetInt("LoginInit", 3);
            }
        }

        void ChangeUid(UidType uidType, string uid = null)
        {
            if (isInit == false) return;

            // Every caller in this class passes CUSTOM, so 1 is the value stored here.
            var uidDetailedType = uidType.Equals(UidType.SDK) ? 0 : 1;
            ObscuredPrefs.SetInt("CustomLogin", uidDetailedType);

            if (uidLabel != null)
            {
                uidLabel.text = uid;
            }

            SocialPlugin.SaveSocialUidToPrefs(SocialType.GUEST, uid);

            // Removing the tutorial key means the tutorial state saved on this device is not
            // carried over to the newly chosen id.
            ObscuredPrefs.DeleteKey(Tutorial.Tutorial.Instance.tutorialPrefsKey);
            
            TitleUI.ShowUserId(true);
        }

        /// <summary>
        /// Each toggle handler runs for both states. Only the switch to on changes the server, so
        /// turning the previous toggle off has no effect.
        /// </summary>
        public void OnServerQA(GameObject obj)
        {
            var isOn = obj.GetComponent<UIToggle>().value;
            if (isOn)
            {
                ChangeServer(ServerType.QA);
            }
        }

        public void OnServerDev(GameObject obj)
        {
            var isOn = obj.GetComponent<UIToggle>().value;
            if (isOn)
            {
                ChangeServer(ServerType.Dev);
            }
        }

        public void OnServerLocal(GameObject obj)
        {
            var isOn = obj.GetComponent<UIToggle>().value;
            if (isOn)
            {
                ChangeServer(ServerType.Local);
            }
        }

        public void OnServerAuto(GameObject obj)
        {
            var isOn = obj.GetComponent<UIToggle>().value;
            if (isOn)
            {
                ChangeServer(ServerType.Auto);
            }
        }

        public void OnNewUid()
        {
            // Sets a placeholder id straight away, because the SDK login answers later through its
            // callback.
            ChangeUid(UidType.CUSTOM, "guest");

            var sdkHelper = SDKFactory.GetSDK();
            sdkHelper.Login(SocialType.GUEST, (uid) =>
            {
                ChangeUid(UidType.CUSTOM, uid);

            }, (code, msg) =>
            {
                // On failure, only an error is logged, and the placeholder id stays saved.
                Debug.LogErrorFormat("Fetching new access key failed: {0} {1}", code, msg);
            });
        }

        public void OnChangeUid()
        {
            // Reads whatever id was typed into the label, minus surrounding whitespace.
            ChangeUid(UidType.CUSTOM, uidLabel.text.Trim());
        }
        
        public void CleanPlayerPrefs()
        {
            // Plain and obscured prefs are cleared and saved separately, since each keeps its own
            // stored data.
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();

            ObscuredPrefs.DeleteAll();
            ObscuredPrefs.Save();

            Debug.Log("Prefs cleared");
        }

        public void CleanCache()
        {
            Caching.CleanCache();

            // 캐시 삭제시 기존 데이터도 리셋
            ResourceHelper.ClearData();

            Debug.Log("Cache cleared");
        }
        
        public void OnClose(GameObject obj)
        {
            // Flushes pending obscured prefs writes before the panel is hidden.
            ObscuredPrefs.Save();

            obj.SetActive(false);
        }
    }
}
