/*
 * Shows a short achievement-complete popup for a daily or main achievement and opens the
 * achievement screen when tapped. The static Show spawns the prefab under the UI manager and sets
 * the id and type. Unity runs Start after that, so both fields are already set when Start picks
 * the labels and the medal sprite.
 */
using UnityEngine;
using Melvator;
using Melvator.Farm;
using Melvator.Model;
using Melvator.Tutorial;
using Melvator.UI.Large;
using Melvator.Types;

namespace Melvator.UI.Screen
{
    public class AchievementCompleteUI : MonoBehaviour
    {
        public UILabel labelComplete;
        public UILabel labelTitle;
        public UISprite[] medals;

        public UITweener tweenScale;

        /// <summary>
        /// Set by Show before Start runs; Start reads both to pick the text keys and the
        /// achievement model.
        /// </summary>
        public string AchievementId;
        public AchievementType AchievementType;

        void Start()
        {
            UIHelper.ChangeFont(this.gameObject);

            // Types other than Daily and Main get no text or medal, only the sound.
            if (AchievementType == AchievementType.Daily)
            {
                if (null != labelComplete)
                {
                    labelComplete.text = string.Format("{0} {1}", L.Get("AchievementDaily"), L.Get("Complete"));
                }

                if (null != labelTitle)
                {
                    labelTitle.text = L.Get(string.Format("AchievementDaily.Title.{0}", AchievementId));
                }

                if (medals != null)
                {
                    // Medal colour follows the achievement level: 2 is silver, 3 or more is gold,
                    // anything else is copper. Every sprite in medals gets the same name.
                    AchievementModel model = User.Instance.GetAchievementDaily(AchievementId);
                    string spriteName = "medal_copper_00";
                    if (model.Level == 2)
                        spriteName = "medal_silver_00";
                    else if (model.Level >= 3)
                        spriteName = "medal_gold_00";
                    for (int i = 0; i < medals.Length; i++)
                    {
                        medals[i].spriteName = spriteName;
                    }
                }
            }
            else if (AchievementType == AchievementType.Main)
            {
                if (null != labelComplete)
                {
                    labelComplete.text = string.Format("{0} {1}", L.Get("Achievement"), L.Get("Complete"));
                }

                if (null != labelTitle)
                {
                    labelTitle.text = L.Get(string.Format("Achievement.Title.{0}", AchievementId));
                }

                if (medals != null)
                {
                    AchievementModel model = User.Instance.GetAchievement(AchievementId);
                    string spriteName = "medal_copper_00";
                    if (model.Level == 2)
                        spriteName = "medal_silver_00";
                    else if (model.Level >= 3)
                        spriteName = "medal_gold_00";
                    for (int i = 0; i < medals.Length; i++)
                    {
                        medals[i].spriteName = spriteName;
                    }
                }
            }

            Sound.SoundManager.Instance.PlaySound("achievement_clear.ogg", Sound.SoundType.E_EFFECT_TYPE);
        }

        public static void Show(string achievementId, AchievementType achievementType)
        {
            // No popup is created when the tutorial instance reports it is not enabled.
            if (false == Melvator.Tutorial.Tutorial.Instance.IsEnable())
            {
                return;
            }

            GameObject obj = Assets.Load<GameObject>("UI/Prefab/UI/AchievementCompleteUI.prefab");
            if (obj == null)
            {
                return;
            }

            GameObject ui = NGUITools.AddChild(UIManager.Instance.gameObject, obj);
            ui.name = obj.name;

            AchievementCompleteUI script = ui.GetComponent<AchievementCompleteUI>();
            // A prefab without this component is destroyed at once, so no blank popup stays on
            // screen.
            if (null == script)
            {
                GameObject.Destroy(ui);
                return;
            }

            script.AchievementId = achievementId;
            script.AchievementType = achievementType;
        }

        /// <summary>
        /// When visiting another farm or in edit mode, the popup only removes itself. Otherwise all
        /// open UI is closed before the achievement screen opens for the same achievement type. The
        /// popup is destroyed in every case.
        /// </summary>
        public void OpenUI()
        {
            if (User.Instance.IsVisiting)
            {
                GameObject.Destroy(this.gameObject);
                return;
            }

            if (Farm.Farm.Instance.EditModeMgr != null && Farm.Farm.Instance.EditModeMgr.IsOnEditMode() == true)
            {
                GameObject.Destroy(this.gameObject);
                return;
            }

            UIManager.Instance.CloseAll();

            AchievementUI ui = UIManager.Instance.Open<AchievementUI>();
            if (null != ui)
            {
                ui.Show(AchievementType, true);
            }

            GameObject.Destroy(this.gameObject);
        }

        /// <summary>
        /// Destroys the popup without opening anything.
        /// </summary>
        public void OnFinish()
        {
            GameObject.Destroy(this.gameObject);
        }
    }
}
