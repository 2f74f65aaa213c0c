/*
 * Level-up panel for one of the player's Qltons. Init finds the data rows for its current and next
 * level, closes if the current row is missing, and shows only the max-level label if there is no
 * next row. Otherwise it fills a now-and-next comparison and the material costs, marking each cost
 * the player can pay. OnLevelUp checks experience and materials again, sends currency shortfalls
 * to a confirm popup, and only that popup's callback starts the server request in
 * LevelUpCoroutine.
 */
using UnityEngine;
using System.Collections;
using Melvator.Data;
using Melvator.Model;
using System.Collections.Generic;
using Melvator.UI.Screen;
using Melvator.UI.Medium;
using Melvator.UI.small;
using Melvator.Struct;
using Melvator.Farm;
using Melvator.Util;
using Melvator.Action;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.UI.Large
{
  public class MelvatorLevelUI : UIBase
  {
    public GameObject ContainerNoFullLevel;
    public GameObject LabelFullLevel;

    public UILabel LabelNameLevel;
    public UILabel LabelNameEnergy;
    public UILabel LabelNameSkill;
    public UILabel LabelNameTime;
    public UILabel LabelLevelNow;
    public UILabel LabelLevelNext;
    public UILabel LabelEnergyNow;
    public UILabel LabelEnergyNext;
    public UILabel LabelTimeNow;
    public UILabel LabelTimeNext;
    public UILabel LabelSkillNameNow;
    public UILabel LabelSkillLevelNow;
    public UILabel LabelSkillNameNext;
    public UILabel LabelSkillLevelNext;
    public Transform IconSkillLevel;
    public Transform IconSkillLevelNext;

    public UIGrid GridLevelUpCost;
    public GameObject IconCheckExp;
    public List<UISprite> IconLevelUpCost;
    public List<UILabel> LabelLevelUpCost;
    public List<GameObject> IconCheckCost;

    private QltonsData now;
    private QltonsData next;
    /// <summary>
    /// Holds the skill icon child count during Init; the cost loop declares its own local count for
    /// material amounts.
    /// </summary>
    private int count;
    private MelvatorModel melvator;
    private string objectId;
    /// <summary>
    /// Passed on to the not-enough-experience popup opened from OnLevelUp.
    /// </summary>
    private MelvatorInfoUI parentUI;

    public void Init(MelvatorModel melvator, string objectId, MelvatorInfoUI parentUI = null)
    {
      if (melvator == null)
      {
        Close();
        return;
      }
      this.melvator = melvator;
      this.objectId = objectId;
      this.parentUI = parentUI;

      // 데이터 필터
      foreach (var val in ConstData.Instance.Qltons)
      {
        // Picks rows of this Melvator's data id at its current level and at one level higher.
        if (val.Value == null || val.Value.DataId != melvator.DataId)
          continue;

        if (val.Value.Level == melvator.Level)
          now = val.Value;
        else if (val.Value.Level == melvator.Level + 1)
          next = val.Value;
      }

      // 없을경우 닫는다
      if (now == null)
      {
        Close();
        return;
      }

      // 만렙
      LabelFullLevel.SetActive(next == null);
      ContainerNoFullLevel.SetActive(next != null);

      // 만렙일시 패스
      if (next == null)
        return;

      // 텍스트 셋팅
      this.LabelNameLevel.text = string.Format("[{0}]", L.Get("Label.Level"));
      this.LabelNameEnergy.text = string.Format("[{0}]", L.Get("Melvator.Energy"));
      this.LabelNameSkill.text = string.Format("[{0}]", L.Get("Melvator.Skill"));
      if(LabelNameTime != null)
        this.LabelNameTime.text = string.Format("[{0}]", L.Get("Time.Left"));

      this.LabelLevelNow.text = melvator.Level.ToString();
      this.LabelLevelNext.text = (melvator.Level + 1).ToString();
      this.LabelEnergyNow.text = now.Energy.ToString();
      this.LabelEnergyNext.text = next.Energy.ToString();

      if (LabelTimeNow != null)
        this.LabelTimeNow.text = Timer.ToString(now.Time);
      if (LabelTimeNext != null)
        this.LabelTimeNext.text = Timer.ToString(next.Time);

      string skillName = L.Get(string.Format("Melvator.Skill.{0}", now.Type.ToString()));
      this.LabelSkillNameNow.text = skillName;
      this.LabelSkillNameNext.text = skillName;

      // Skill level follows the Melvator's level, so the next column shows one level higher.
      this.LabelSkillLevelNow.text = L.Format("Unit.Progress", now.Level);
      this.LabelSkillLevelNext.text = L.Format("Unit.Progress", now.Level + 1);

      // 아이콘 설정
      count = IconSkillLevel.childCount;
      for (int i = 0; i < count; i++)
      {
        // Counts come from the current-level container, so each index is checked against both
        // containers before a child is read.
        if (IconSkillLevel.childCount > i)
        {
          GameObject icon = IconSkillLevel.GetChild(i).gameObject;
          icon.SetActive(icon.name == now.Type.ToString());
        }
        if (IconSkillLevelNext.childCount > i)
        {
          GameObject icon = IconSkillLevelNext.GetChild(i).gameObject;
          icon.SetActive(icon.name == now.Type.ToString());
        }
      }

      // 경험치
      IconCheckExp.SetActive(melvator.Exp >= now.Exp);

      // 레벨업
      for (int i = 0; i < LabelLevelUpCost.Count; i++)
      {
        // A row per material; cost rows beyond the material count are hidden.
        LabelLevelUpCost[i].gameObject.SetActive(i < now.Materials.Count);

        if (i < now.Materials.Count)
        {
          string dataId = now.Materials[i].DataId;
          int count = now.Materials[i].Count;
          CurrencyData currency;

          // A material id in the currency table is a currency and is checked against the wallet;
          // any other id is treated as an item in the inventory.
          if (ConstData.Instance.Currency.TryGetValue(dataId, out currency))
          {
            // The Melvator point icon is drawn at 0.55 scale next to other currencies at full size.
            float iconScale = currency.Type == CurrencyType.MelvatorPoint ? 0.55f : 1f;
            UIHelper.SetCurrencyIcon(IconLevelUpCost[i], currency.Type, iconScale);
            IconCheckCost[i].SetActive(User.Instance.CheckCurrency(dataId, count));
          }
          else
          {
            UIHelper.SetItemIcon(IconLevelUpCost[i], dataId);
            IconCheckCost[i].SetActive(User.Instance.CheckSpendItem(dataId, count));
          }

          LabelLevelUpCost[i].text = string.Format("x {0}", count);
        }
      }

      // Narrower cells when two or more costs share the row.
      GridLevelUpCost.cellWidth = now.Materials.Count >= 2 ? 110 : 130;
      StartCoroutine(GridCoroutine(GridLevelUpCost));
    }

    /// <summary>
    /// Repositions the grid after the cell width change, then yields one frame.
    /// </summary>
    private IEnumerator GridCoroutine(UIGrid grid)
    {
      grid.Reposition();
      yield return null;
    }

    /// <summary>
    /// 퀄튼 업그레이드
    /// </summary>
    public void OnLevelUp()
    {
      // Does nothing unless the player still owns this Melvator and Init found its current-level
      // data.
      if (!User.Instance.Qltons.ContainsKey(objectId))
        return;

      if (now == null)
        return;

      // 경험치 체크
      if (melvator.Exp < now.Exp)
      {
        // Not enough experience replaces this panel with the experience popup, which receives the
        // parent info screen.
        Close();
        
        NotEnoughMelvatorExpUI expUI = UIManager.Instance.Open<NotEnoughMelvatorExpUI>();
        if (expUI != null)
          expUI.Init(parentUI);
        return;
      }

      // 데이터 확인 맵
      Dictionary<string, int> checkLackOfItems = new Dictionary<string, int>();

      for (int i = 0; i < now.Materials.Count; i++)
      {
        CountData data = now.Materials[i];

        if (ConstData.Instance.Currency.ContainsKey(data.DataId))
        {
          if (!User.Instance.CheckCurrency(data.DataId, data.Count))
          {
            // Records how much currency is missing, e.g. needing 500 while holding 320 records
            // 180, and the check still goes on to the confirm popup.
            int lackedCount = data.Count - User.Instance.GetCurrency(data.DataId);
            checkLackOfItems.Add(data.DataId, lackedCount);
          }
        }
        else if (!User.Instance.CheckSpendItem(data.DataId, data.Count))
        {
          // A missing item stops the level-up with an alert; only currency shortfalls reach the
          // confirm popup.
          AlertUI alert = UIManager.Instance.Open<AlertUI>();
          if (alert != null)
            alert.Show(L.Get("ResultType.NotEnoughItem"));

          return;
        }
      }

      // confirm popup
      MelvatorLevelUpConfirmUI ui = UIManager.Instance.Open<MelvatorLevelUpConfirmUI>();
      if (ui != null)
      {
        bool canLevelUp = melvator.Exp >= now.Exp;
        // The server request starts only when the player confirms in the popup.
        ui.Init(now, checkLackOfItems, canLevelUp, new EventDelegate(() =>
          {
            // start level up
            StartCoroutine(LevelUpCoroutine());
          } ));
      }
    }

    /// <summary>
    /// 퀄트 레벨업을 시도한다
    /// </summary>
    private IEnumerator LevelUpCoroutine()
    {
      UIManager.Instance.ShowIndicator();

      ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(new GameAction.ShopMelvator.MelvatorLevelUpAction(User.Instance.Context, objectId)
      { GameObject = this.gameObject }, false, false);

      yield return helper.StartCoroutine(
        // 성공
        delegate(ResponseBase response)
        {
          UIManager.Instance.HideIndicator();
          // On success every open UI is closed before the level-up result screen opens, and the
          // facility's indicator is refreshed.
          UIManager.Instance.CloseAll();

          MelvatorLevelUpUI ui = UIManager.Instance.Open<MelvatorLevelUpUI>();
          if (ui != null)
            ui.Init(objectId);

          Farm.Farm.Instance.MelvatorManager.CheckMelvatorIndicator(objectId);

          return true;
        },
        // 오류
        delegate(ResponseBase response)
        {
          UIManager.Instance.HideIndicator();

          // A material shortage reported by the server is shown as an alert and returns true;
          // other error results return false to the helper.
          if (response.Result == ResultType.NotEnoughItem)
          {
            AlertUI alert = UIManager.Instance.Open<AlertUI>();
            if (alert != null)
              alert.Show(L.Get("Melvator.LvUp.NoMaterial"));

            return true;
          }

          return false;
        });
    }

    public void Close()
    {
      UIManager.Instance.Close(this, string.Empty);
    }
  }

}
