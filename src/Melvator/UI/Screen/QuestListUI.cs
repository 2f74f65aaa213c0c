/*
 * The quest list at the side of the farm screen: one button per open quest, marked when the quest
 * can be completed, which opens QuestUI for that quest; the NPC order count; and the adventure
 * button, shown from the adventure unlock level, with its "new" tag.
 */
using System.Collections.Generic;
using UnityEngine;
using Melvator.Data;
using Melvator.Farm;
using Melvator.UI.Large;

namespace Melvator.UI.Screen
{
    public class QuestListUI : MonoBehaviour
    {
        public UIGrid Grid;
        /// <summary>
        /// One quest button: its UILabel shows the quest title, its "Complete" child marks a quest
        /// that can be completed.
        /// </summary>
        public GameObject QuestButtonTemplate;
        public UILabel LabelNpcQuestCount;
        public GameObject AdvButton;
        public GameObject AdvNewTag;

        private readonly List<GameObject> questButtons = new List<GameObject>();

        /// <summary>
        /// Set once the list has started; the farm screen waits for it before Init.
        /// </summary>
        public bool IsLoaded { get; private set; }

        void Start()
        {
            QuestButtonTemplate.SetActive(false);
            GameEvent.GameEvent.Quest += OnQuest;
            IsLoaded = true;
        }

        void OnDestroy()
        {
            GameEvent.GameEvent.Quest -= OnQuest;
        }

        /// <summary>A quest taken on or a mission's progress: the buttons and their marks follow.</summary>
        void OnQuest(object sender, GameEvent.QuestEventArgs e)
        {
            UpdateQuest();
        }

        public void Init()
        {
            UpdateQuest();
            UpdateNpcQuest();
            UpdateAdv();
        }

        public void UpdateQuest()
        {
            foreach (GameObject button in questButtons)
                Destroy(button);
            questButtons.Clear();

            User user = User.Instance;
            if (user.Quests == null || user.IsVisiting)
                return;

            foreach (var quest in user.Quests)
            {
                if (quest.Value == null || quest.Value.RewardReceived || !ConstData.Instance.Quest.ContainsKey(quest.Value.Id))
                    continue;

                string questType = quest.Key;
                GameObject button = NGUITools.AddChild(Grid.gameObject, QuestButtonTemplate);
                button.SetActive(true);
                button.name = string.Format("Quest {0}", questType);
                button.GetComponentInChildren<UILabel>().text = L.Get(string.Format("Quest.{0}.Title", quest.Value.Id));
                Transform complete = button.transform.Find("Complete");
                if (complete != null)
                    complete.gameObject.SetActive(user.CheckQuestComplete(questType, false));
                UIEventListener.Get(button).onClick = go => OpenQuest(questType);
                questButtons.Add(button);
            }
            Grid.Reposition();
        }

        private void OpenQuest(string questType)
        {
            QuestUI ui = UIManager.Instance.Open<QuestUI>();
            if (ui != null)
                ui.Show(questType, true);
        }

        public void UpdateNpcQuest()
        {
            int count = User.Instance.NpcQuest == null ? 0 : User.Instance.NpcQuest.Count;
            LabelNpcQuestCount.text = count.ToString();
            LabelNpcQuestCount.gameObject.SetActive(count > 0);
        }

        public void UpdateAdv()
        {
            int unlockLevel = SettingData.GetSettingValueAsInteger("AdvUnlockLevel", 14);
            AdvButton.SetActive(!User.Instance.IsVisiting && User.Instance.Info.Level >= unlockLevel);
        }

        public void showAdvNewTag(bool isShow)
        {
            AdvNewTag.SetActive(isShow);
        }
    }
}
