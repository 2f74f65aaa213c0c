/*
 * Keeps the top-of-screen user panel in step with the user's data. Start subscribes to the static
 * currency and level events, waits until User.Instance reports a login, then fills the name and
 * the level, money, cash, slot-ticket and experience labels through Refresh. Later earn, spend and
 * level-up events call Refresh again, and OnDestroy removes the same handlers. During gacha,
 * ShowGachaUI swaps the game-money and cash icons and labels into each other's places and
 * HideGachaUI puts them back, using positions that SettingUserStateUIPos must have captured first.
 */
using Melvator.Farm;
using Melvator.GameEvent;
using Melvator.Model;
using Melvator.Tutorial;
using Melvator.UI.Large;
using System.Collections;
using UnityEngine;

namespace Melvator.UI.Screen
{
    public class UserStateUI : MonoBehaviour
    {
        public GameObject GoldContainer;
        public GameObject CashContainer;
        public GameObject Bg;
        public GameObject level;

        #region	ObjectForGachaShow
        public GameObject GameMoneyIconUI;
        public GameObject CashIconUI;
        public GameObject CashAddBtn;
        public GameObject MelvatorPointObj;
        #endregion
        
        public UILabel labelGameMoney;
		public UILabel labelCash;
        public UILabel labelLevel;
		public UILabel labelName;
		public UILabel labelSlotTicket;
		public UIProgressBar progressExp;
		public UILabel labelExp;
        public Transform dropExp;
        public TweenScale tweenExp;
        public Transform dropItem;

        public Transform dropGameMoney;
        public TweenScale tweenGameMoney;
        
        public Transform dropCash;
        public TweenScale tweenCash;
        
        public Transform dropMelvatorPoint;
        public TweenScale tweenMelvatorPoint;
        
        public Transform dropSlotTicket;
        public TweenScale tweenSlotTicket;
        
        public GameObject StageChecker;
		
        #region ObjectPosForGachaShow
        /// <summary>
        /// World positions captured by SettingUserStateUIPos; while any of them is still
        /// Vector3.zero, ShowGachaUI and HideGachaUI return without moving anything.
        /// </summary>
        private Vector3 CashIconUIPos = Vector3.zero;
        private Vector3 GameMoneyIconUIPos = Vector3.zero;
        private Vector3 CashLabelUIPos = Vector3.zero;
        private Vector3 GameMoneyLabelUIPos = Vector3.zero;
        #endregion
        
		/// <summary>
		/// OnDestroy removes exactly these three handlers, so any handler added here needs a
		/// matching removal there, because the events are reached through the type and outlive this
		/// component.
		/// </summary>
		IEnumerator Start()
		{
			// Event
			GameEvent.GameEvent.CurrencyEarn += OnCurrencyEarn;
			GameEvent.GameEvent.CurrencySpend += OnCurrencySpend;
			GameEvent.GameEvent.Level += OnLevel;
			
			// Polls once per second rather than every frame; the labels keep their scene values
			// until the login flag turns true.
			while(!User.Instance.Login)
				yield return new WaitForSeconds(1f);
			
			RefreshName();
			Refresh();

            if (StageChecker != null)
                StageChecker.SetActive(SystemOption.IsForAppleReview);
		}

        /// <summary>
        /// Copies the current world positions of both icons and both labels. Call it while they sit
        /// in their normal layout: HideGachaUI restores exactly these values, and ShowGachaUI uses
        /// each one as the target of its counterpart.
        /// </summary>
        public void SettingUserStateUIPos()
        {
            CashIconUIPos = new Vector3(CashIconUI.transform.position.x,
                                        CashIconUI.transform.position.y,
                                        CashIconUI.transform.position.z);//CashIcon의 기본적 위치를 저장.

            GameMoneyIconUIPos = new Vector3(GameMoneyIconUI.transform.position.x,
                                             GameMoneyIconUI.transform.position.y,
                                             GameMoneyIconUI.transform.position.z);//cash아이콘 뿐만 아니라 Label의 기본적 위치도 저장.

            CashLabelUIPos = new Vector3(labelCash.transform.position.x,
                                         labelCash.transform.position.y,
                                         labelCash.transform.position.z);

            GameMoneyLabelUIPos = new Vector3(labelGameMoney.transform.position.x,
                                              labelGameMoney.transform.position.y,
                                              labelGameMoney.transform.position.z);
        }
        
        public void ScreenShotModeVisible(bool visible)
        {
            if (CashContainer != null)
                CashContainer.SetActive(visible);

            if (GoldContainer != null)
                GoldContainer.SetActive(visible);
        }

        /// <summary>
        /// The panel object follows visible, while Bg and level always get the opposite, so opening
        /// the edit-mode shop shows the panel without its background and level display.
        /// </summary>
        public void OnEditModeShopOpen(bool visible)
        {
            gameObject.SetActive(visible);
            if (Bg != null)
                Bg.gameObject.SetActive(!visible);

            if (level != null)
                level.gameObject.SetActive(!visible);
        }

        /// <summary>
        /// Turns the panel, Bg and level all back on in one step, whatever OnEditModeShopOpen left
        /// them as.
        /// </summary>
        public void OnEndEditMode()
        {
            gameObject.SetActive(true);
            if (Bg != null)
                    Bg.gameObject.SetActive(true);

            if (level != null)
                level.gameObject.SetActive(true);
        }

		void OnDestroy()
		{
			GameEvent.GameEvent.CurrencyEarn -= OnCurrencyEarn;
			GameEvent.GameEvent.CurrencySpend -= OnCurrencySpend;
			GameEvent.GameEvent.Level -= OnLevel;
		}

		/// <summary>
		/// Earnings flagged ShowDropItem are skipped here, so the labels keep their old values
		/// until some other call to Refresh.
		/// </summary>
		void OnCurrencyEarn(object sender, CurrencyEventArgs e)
		{
			if (e.ShowDropItem)
				return;
			
			Refresh();
		}
		
		void OnCurrencySpend(object sender, CurrencyEventArgs e)
		{
			Refresh();
		}
		
		/// <summary>
		/// Only events with a positive LevelUp redraw the panel; zero or negative counts leave it
		/// unchanged.
		/// </summary>
		void OnLevel(object sender, LevelEventArgs e)
		{
			if (e.LevelUp > 0)
				Refresh();
		}
		
		/// <summary>
		/// Each of the four button handlers does nothing while Tutorial.Instance.IsEnable returns
		/// false for this component, so the tutorial can lock the shop and profile buttons.
		/// </summary>
		public void OnBuyGameMoney()
        {
            if (Tutorial.Tutorial.Instance.IsEnable(this) == false)
                return;

			GameMoneyShopUI.OpenGameMoneyShop();
		}

        public void OnBuyCash()
        {
            if (Tutorial.Tutorial.Instance.IsEnable(this) == false)
                return;

            CashShopUI.OpenCashShop();
        }
		
		public void OnMelvatorPoint()
		{
            if (Tutorial.Tutorial.Instance.IsEnable(this) == false)
                return;
            
			UIManager.Instance.Open<MelvatorPointShopUI>();
		}
		
		public void OnProfile()
        {
            if (Tutorial.Tutorial.Instance.IsEnable(this) == false)
                return;

			UIManager.Instance.Open<ProfileUI>();
		}

		public void RefreshName()
		{
			labelName.text = User.Instance.Info.Name;
		}

		/// <summary>
		/// Reads every value from User.Instance.Info each time, so it can be called repeatedly from
		/// any event; once IsMaxLevel is true the experience bar is pinned full with the text MAX.
		/// </summary>
		public void Refresh()
		{
			UserInfoModel userInfo = User.Instance.Info;
			int expMax = userInfo.GetExpMax();

			labelLevel.text = userInfo.Level.ToString();
			labelGameMoney.text = userInfo.GameMoney.ToString();
			labelCash.text = userInfo.Cash.ToString();
			labelSlotTicket.text = userInfo.SlotTicket.ToString();

			if (User.Instance.IsMaxLevel())
			{
				progressExp.value = 1.0f;
				labelExp.text = "MAX";
			}
			else
			{
				// Fraction of the current level reached: with Exp 30 and expMax 120 the bar is set
				// to 0.25 and the label reads 30/120.
				progressExp.value = (float)(int)userInfo.Exp / (float)expMax;
				labelExp.text = string.Format("{0}/{1}", userInfo.Exp, expMax);
			}
		}

        /// <summary>
        /// Puts each currency icon and label at the saved position of its counterpart, then moves
        /// the cash add button to the cash icon's new height while keeping its own x and z. Calling
        /// it twice gives the same layout as calling it once, because the targets come from the
        /// saved values, not the current positions.
        /// </summary>
        public void ShowGachaUI()
        {
            if (null == GameMoneyIconUI || null == CashIconUI || null == labelCash || null == labelGameMoney || Vector3.zero == CashIconUIPos || Vector3.zero == GameMoneyIconUIPos || Vector3.zero == CashLabelUIPos || Vector3.zero == GameMoneyLabelUIPos || null == CashAddBtn)
                return;

            GameMoneyIconUI.gameObject.transform.position = CashIconUIPos;//GameMoney아이콘의 위치를 Cash아이콘 위치로 변경.
            CashIconUI.gameObject.transform.position = GameMoneyIconUIPos;//Cash아이콘위 치를 GameMoney아이콘 위치로 변경.
            labelGameMoney.gameObject.transform.position = CashLabelUIPos;//GameMoney라벨의 위치를 Cash라벨의 위치로 변경.
            labelCash.gameObject.transform.position = GameMoneyLabelUIPos;//Cash라벨의 위치를 GameMoney라벨의 위치로 변경.
            
            Vector3 vTemp = new Vector3(CashAddBtn.transform.position.x,
                                        CashIconUI.gameObject.transform.position.y,
                                        CashAddBtn.transform.position.z);// 현재 Y포지션값을 들고와서 적용시켜줌으로서 엉뚱한곳으로 버튼이 고정되는것을 예방한다.

            CashAddBtn.gameObject.transform.position = vTemp;
        }

        /// <summary>
        /// Returns the icons and labels to the positions saved by SettingUserStateUIPos and
        /// realigns the cash add button's height to the restored cash icon, undoing ShowGachaUI.
        /// </summary>
        public void HideGachaUI()
        {
            if (null == GameMoneyIconUI || null == CashIconUI || null == labelCash || null == labelGameMoney || Vector3.zero == CashIconUIPos || Vector3.zero == GameMoneyIconUIPos || Vector3.zero == CashLabelUIPos || Vector3.zero == GameMoneyLabelUIPos || null == CashAddBtn)
                return;

            CashIconUI.gameObject.transform.position = CashIconUIPos;
            GameMoneyIconUI.gameObject.transform.position = GameMoneyIconUIPos;
            labelCash.gameObject.transform.position = CashLabelUIPos;
            labelGameMoney.gameObject.transform.position = GameMoneyLabelUIPos;

            Vector3 vTemp = new Vector3(CashAddBtn.transform.position.x,
                                        CashIconUI.gameObject.transform.position.y,
                                        CashAddBtn.transform.position.z);
            
            CashAddBtn.gameObject.transform.position = vTemp;
        }
    }
}
