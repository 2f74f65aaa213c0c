/*
 * One notice-board delivery order. SetData draws the slot in one of two states. A deleted order
 * shows the time left until a new one appears and reports that time to BoardQuestUI so it can
 * price an instant refill. An active order shows its rewards and marks itself complete when the
 * inventory covers every order line. The property setters do the label work, and IsDeleted
 * switches the paper sprite and hides the reward labels. Selection is passed to the owning UI by
 * game object name.
 */
using System.Linq;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Model;
using Melvator.Struct;
using Melvator.UI.Large;
using Melvator.Util;
using UnityEngine;

namespace Melvator.UI.Slot
{
    public class BoardQuestSlot : MonoBehaviour
    {
        public BoardQuestUI ui;
        public UISprite sprite;
        public UISprite clock;
        public UILabel LabelEP;
        public UILabel labelGameMoney;
        public UILabel labelExp;
		public UISprite IconMelvatorPoint;
		public UILabel LabelMelvatorPoint;
        public GameObject Complete;
        public UILabel labelTime;

        public Color ColorNormal;
        public Color ColorJewel;

        /// <summary>
        /// Only set for active orders. A deleted slot keeps the previous type, but its colour
        /// ignores the type anyway.
        /// </summary>
        BoardQuestType questType;
        private bool deleted;
		/// <summary>
		/// Must be set before RewardMelvatorPoint, because that setter copies it into the icon's
		/// sprite name.
		/// </summary>
		string rewardMelvatorPointId;
		/// <summary>
		/// Kept so that IsDeleted can decide whether to show the point label again.
		/// </summary>
		int rewardMelvatorPoint;

        readonly string clockGreen = "request_timer_icon";
        readonly string clockBrown = "request_timer_icon_2";

        /// <summary>
        /// Write-only. The EP label mirrors the game-money amount and is only visible while the
        /// cowork event is in its main state.
        /// </summary>
        public int RewardGameMoney
        {
            set
            {
                labelGameMoney.text = value.ToString();

                if (LabelEP != null)
                {
                    bool isEventCoworkMainState = User.Instance.EventCoworkInfo != null && User.Instance.EventCoworkInfo.State == EventState.Main;
                    LabelEP.gameObject.SetActive(isEventCoworkMainState);

                    LabelEP.text = value.ToString();
                }
            }
        }

        public int RewardExp
        {
            set { labelExp.text = value.ToString(); }
        }
        
        /// <summary>
        /// A value of 0 hides the point label. The icon keeps whatever id was stored last.
        /// </summary>
        public int RewardMelvatorPoint
        {
            set
			{
				rewardMelvatorPoint = value;

                if (LabelMelvatorPoint != null)
                {
                    LabelMelvatorPoint.text = value.ToString();
                    LabelMelvatorPoint.gameObject.SetActive(value > 0);

					IconMelvatorPoint.spriteName = rewardMelvatorPointId;
                }
            }
        }

        public int Time
        {
            set
            {
                // Negative remaining time, for an order past its regen time, is shown as zero.
                if (value < 0)
                    value = 0;

                labelTime.text = Melvator.Util.Timer.ToString(value);
            }
        }

        public bool IsComplete
        {
            get { return this.Complete.activeSelf; }
            set { this.Complete.SetActive(value); }
        }

        public bool IsDeleted
        {
            get { return deleted; }
            set
            {
                // Returning on an unchanged value avoids swapping the sprite and calling
                // MakePixelPerfect again.
                if (deleted == value)
                    return;

                deleted = value;

                sprite.spriteName = (deleted == false) ? "request_paper2" : "request_paper1";
                sprite.MakePixelPerfect();

                labelGameMoney.gameObject.SetActive(!value);
                labelExp.gameObject.SetActive(!value);

				if (LabelMelvatorPoint != null)
					LabelMelvatorPoint.gameObject.SetActive(!value && rewardMelvatorPoint > 0);

                if (LabelEP != null)
                {
                    bool isEventCoworkMainState = User.Instance.EventCoworkInfo != null && User.Instance.EventCoworkInfo.State == EventState.Main;
                    LabelEP.gameObject.SetActive(isEventCoworkMainState && !value);
                }
            }
        }

        public void SelectQuest()
        {
            // BoardQuestUI identifies slots by their game object name.
            ui.Select(this.gameObject.name);

            TweenRotation();
        }

        public void TweenRotation()
        {
            // Only active orders wobble. Every TweenRotation on the object restarts from its
            // beginning.
            if (false == deleted)
            {
                var animations = GetComponents<TweenRotation>();
                foreach (var anim in animations)
                {
                    anim.ResetToBeginning();
                    anim.PlayForward();
                }
            }
        }

        public void ChangeClock(bool isSeleted)
        {
            // The clock colour changes only on deleted slots: green when selected, brown
            // otherwise.
            if (IsDeleted)
            {
                string spriteName = (isSeleted == true) ? clockGreen : clockBrown;
                this.clock.spriteName = spriteName;
            }
        }

        public void SetData(BoardQuestUI ui, string key, BoardQuestModel quest, long now)
        {
            if (quest == null)
            {
                Debug.LogError("BoardQuestSlot is null ( BoardQuestSlot.cs / SetData / 108.line )");
                return;
            }

            if (quest.DeletedAt > 0)
            {
                // Remaining time is RegenTime minus the time since deletion. With RegenTime 600
                // and deletion 150 seconds ago, 450 is shown. Once overdue, the label shows 0, but
                // ShowBuyCashValue receives the negative value.
                int time = (int)(now - quest.DeletedAt);
                int baseTime = quest.RegenTime;
                int resultTime = baseTime - time;
                
                IsComplete = false;
                IsDeleted = true;
                this.Time = resultTime;

                ui.ShowBuyCashValue(key, resultTime);
            }
            else
            {
                // Starts true and is ANDed with each order line, so an empty order list counts as
                // complete. Each line is checked against the full inventory count on its own, so
                // lines for the same item are not summed.
                bool isComplete = true;

                // With no orders, the method returns before any reward, state or colour is set.
                if (quest.Orders == null)
                    return;

                this.questType = quest.Type;

                foreach (var order in quest.Orders)
                {
                    int count = User.Instance.GetItemCount(order.DataId);
                    isComplete &= (count >= order.Count);
                }
                this.RewardGameMoney = quest.RewardGameMoney;
                this.RewardExp = quest.RewardExp;

				if (quest.RewardMelvatorPoint != null && quest.RewardMelvatorPoint.Keys.Count > 0)
				{
					// Only the first point type in the reward dictionary is shown.
					rewardMelvatorPointId = quest.RewardMelvatorPoint.Keys.FirstOrDefault();
					this.RewardMelvatorPoint = quest.RewardMelvatorPoint[rewardMelvatorPointId];
				}
				else
				{
					this.RewardMelvatorPoint = 0;
				}

                this.IsComplete = isComplete;
                this.IsDeleted = false;

                this.clock.spriteName = clockBrown;
            }

            // Tinting is skipped unless both colours are set, since Color.clear counts as unset.
            if (ColorNormal != Color.clear && ColorJewel != Color.clear)
            {
                Color color = (this.IsDeleted == true || (int)questType == (int)BoardQuestType.Normal) ? ColorNormal : ColorJewel;

                // An unchanged colour returns early, which also skips the button update below.
                if (sprite.color == color)
                    return;

                sprite.color = color;

                var btn = sprite.gameObject.GetComponent<UIButton>();
                if(btn != null)
                {
                    // The hover and pressed colours are set to the tint so the button keeps the
                    // same colour when touched.
                    btn.hover = color;
                    btn.pressed = color;
                }
            }
        }
    }
}
