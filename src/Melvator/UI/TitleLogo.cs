/*
 * Shows the title logo that matches the game's locale. Each entry in LogoTextures is matched by
 * GameObject name, and only the matching texture is loaded from Resources and shown. A static
 * instance lets other code refresh the logo through ShowGlobalTitleLogo, and textures are released
 * when the object is destroyed.
 */
using System.Collections.Generic;
using Melvator.UnityUtils;
using UnityEngine;

namespace Melvator.UI
{
    public class TitleLogo : MonoBehaviour
    {
        public List<UITexture> LogoTextures;

        private static TitleLogo _instance;

        // Use this for initialization
        void Start()
        {
            // The static reference is set only in Start, so ShowGlobalTitleLogo does nothing
            // before Start runs or after OnDestroy.
            _instance = this;
            SetTitleLogo();
        }

        public void OnDestroy()
        {
            _instance = null;
            if (LogoTextures != null)
            {
                for (int i = 0; i < LogoTextures.Count; ++i)
                {
                    if(LogoTextures[i] != null)
                    {
                        // Clearing mainTexture drops the references to the textures loaded from
                        // Resources.
                        LogoTextures[i].mainTexture = null;
                    }
                }
            }
        }

        private void SetTitleLogo()
        {
            ShowGlobalTitleLogoInner();
        }

        private void ShowGlobalTitleLogoInner()
        {
            if (LogoTextures == null)
            {
                return;
            }

            var locale = GameSettings.Locale;
            // Any locale other than Korean or Japanese falls back to English. For example,
            // "French" activates the child named "English" and loads "Images/logo_English".
            if (locale != "Korean" && locale != "Japanese")
            {
                locale = "English";
            }

            for (int i = 0; i < LogoTextures.Count; ++i)
            {
                var logo = LogoTextures[i];
                if (logo != null)
                {
                    // A logo is shown only if its GameObject name equals the locale string
                    // exactly. The others are deactivated but keep any texture they already had.
                    bool active = logo.name == locale;
                    if(active)
                    {
                        logo.mainTexture = Resources.Load<Texture>(string.Format("Images/logo_{0}", locale));
                    }

                    logo.gameObject.SetActive(active);
                }
            }
        }
        
        public static void ShowGlobalTitleLogo()
        {
            if (_instance != null)
            {
                _instance.ShowGlobalTitleLogoInner();
            }
        }
    }
}
