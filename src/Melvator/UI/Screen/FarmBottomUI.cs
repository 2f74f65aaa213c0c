/*
 * Drives the farm's bottom panel holding the shop and decoration tabs. ShowShop and ShowDeco pick
 * a tab, record it in prevShopActive or prevDecoActive, and call SlideUp, which plays the open
 * tweens once and restores the recorded tab; SlideDown reverses the tweens. IsActive keeps the
 * tweens from replaying when the panel is already up or down. The same component keeps the
 * new-item badges, installed-count labels checked against limits read from SettingData in Start,
 * and the DP label built from StaticObjects.
 */
using System.Collections.Generic;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Sound;
using Melvator.Tutorial;
using Melvator.Types;
using Melvator.UI.FloatingUI;
using Melvator.UI.Large;
using Melvator.Util;
using UnityEngine;

namespace Melvator.UI.Screen
{
  public class FarmBottomUI : MonoBehaviour
  {
    /// <summary>
    /// Badge width by digit count of the new-item number: 1 digit gives 30, 2 gives 40, 3 gives 50.
    /// For example, 12 becomes "12", length 2, index 1, width 40.
    /// </summary>
    private readonly List<int> newCountBgSize = new List<int>()
    {
      30,
      40,
      50
    };
    public GameObject btnShop;
    public UILabel labelNewShop;
    public UILabel labelNewShop2;
    public UISprite newShop;
    public UISprite newShop2;
    public GameObject btnDeco;
    public UILabel labelNewDeco;
    public UILabel labelNewDeco2;
    public UISprite newDeco;
    public UISprite newDeco2;
    public GameObject NewEdit;
    public FarmShopUI shop;
    public FarmDecoUI deco;
    public FarmShopBalloon balloon;
    public FarmShopFacilitySpecialTooltip FacilitySpecialTooltip;
    public GameObject ContainerDecoCount;
    public GameObject DecoLimitSprite;
    public GameObject DecoFenceRoadSprite;
    public GameObject DecoFloorSprite;
    public UILabel LabelDecoCount;
    public UILabel LabelFenceRoadCount;
    public UILabel LabelFloorCount;
    public GameObject ContainerMelvatorCount;
    public UILabel LabelMelvatorCount;
    public GameObject DPContainer;
    public UILabel LabelDP;
    private int installedDeco;
    private int installedFenceRoad;
    private int installedMelvator;
    private int installedFloor;
    private int decoLandLimit;
    private int fenceLandLimit;
    private int floorLandLimit;
    private int melvatorMaxCount;
    private int newCountShop;
    private int newCountDeco;
    /// <summary>
    /// Which tab SlideUp shows; written by ShowShop, ShowDeco and ActivateTabs.
    /// </summary>
    private bool prevShopActive;
    private bool prevDecoActive;

    public bool IsActive { get; set; }

    public void ShowShop()
    {
      this.ShowShop((ShopType) this.shop.CurrentTab);
    }

    public void ShowShop(ShopType shopType)
    {
      FloatingUI.FloatingUI.Instance.HideAll();
      this.prevShopActive = true;
      this.prevDecoActive = false;
      this.shop.gameObject.SetActive(true);
      this.deco.gameObject.SetActive(false);
      this.shop.SelectShopType(shopType);
      this.shop.FocusItem();
      this.SlideUp();
    }

    public void ShowDeco()
    {
      this.ShowDeco(this.deco.CurrentTab);
    }

    /// <summary>
    /// Decoration editing needs edit mode, so it is switched on first if it is off; the shop path
    /// does not touch edit mode.
    /// </summary>
    public void ShowDeco(int tabIndex)
    {
      if (!Farm.Farm.Instance.EditModeMgr.IsOnEditMode())
        FarmUI.Instance.OnToggleEditMode();
      FloatingUI.FloatingUI.Instance.HideAll();
      this.prevShopActive = false;
      this.prevDecoActive = true;
      this.shop.gameObject.SetActive(false);
      this.deco.gameObject.SetActive(true);
      this.deco.HideNewCountAll();
      this.deco.SelectTabIndex(tabIndex);
      this.SlideUp();
    }

    public void Hide()
    {
      this.SlideDown();
    }

    /// <summary>
    /// The recorded tab's item list is refreshed on every call, even when the panel is already up.
    /// Only the tween, the tab restore and the edit-mode notice are skipped when IsActive is
    /// already true.
    /// </summary>
    public void SlideUp()
    {
      if (this.prevShopActive)
        FarmUI.Instance.bottom.shop.CheckItemList(false);
      if (this.prevDecoActive)
        FarmUI.Instance.bottom.deco.CheckItemList(false);
      if (this.IsActive)
        return;
      this.IsActive = true;
      this.shop.gameObject.SetActive(this.prevShopActive);
      this.deco.gameObject.SetActive(this.prevDecoActive);
      FarmUI.Instance.questListTween.PlayForward();
      this.GetComponent<TweenTransform>().PlayForward();
      if (Farm.Farm.Instance.EditModeMgr.IsOnEditMode())
        Farm.Farm.Instance.EditModeMgr.OnShopOpen(true);
      FarmUI.Instance.SetBtnsOnBack(false);
    }

    public void SlideDown()
    {
      // The tutorial can block closing, and while it does, or when the panel is already closed,
      // nothing changes. FocusItemId is cleared on every close.
      if (!Tutorial.Tutorial.Instance.IsEnable((MonoBehaviour) this) || !this.IsActive)
        return;
      this.IsActive = false;
      FarmUI.Instance.questListTween.PlayReverse();
      this.GetComponent<TweenTransform>().PlayReverse();
      FarmUI.Instance.SetBtnsOnBack(true);
      if (Farm.Farm.Instance.EditModeMgr.IsOnEditMode())
        Farm.Farm.Instance.EditModeMgr.OnShopOpen(false);
      this.shop.FocusItemId = null;
    }

    /// <summary>
    /// While the panel is hidden, records which tabs were active and turns both on; ShowShop and
    /// ShowDeco later overwrite the recorded flags.
    /// </summary>
    public void ActivateTabs()
    {
      if (this.IsActive)
        return;
      this.prevShopActive = this.shop.gameObject.activeSelf;
      this.prevDecoActive = this.deco.gameObject.activeSelf;
      this.shop.gameObject.SetActive(true);
      this.deco.gameObject.SetActive(true);
    }

    /// <summary>
    /// Toggles the panel. It opens on the shop tab when that tab is hidden or the panel is down,
    /// and closes it otherwise. The side menu is closed first, and the sound plays in both cases.
    /// </summary>
    public void OnClickShop()
    {
      UIToggle component = this.btnShop.GetComponent<UIToggle>();
      if (null != component)
        component.value = true;
      FarmUI.Instance.menu.value = false;
      if (!this.shop.gameObject.activeSelf || !this.IsActive)
        this.ShowShop();
      else
        this.Hide();
      SoundManager.Instance.PlaySound("tab_locker_shop.ogg", SoundType.E_EFFECT_TYPE, null, 1f, false, false, true);
    }

    public void OnClickDeco()
    {
      UIToggle component = this.btnDeco.GetComponent<UIToggle>();
      if (null != component)
        component.value = true;
      FarmUI.Instance.menu.value = false;
      if (!this.deco.gameObject.activeSelf || !this.IsActive)
        this.ShowDeco();
      else
        this.Hide();
      SoundManager.Instance.PlaySound("tab_locker_shop.ogg", SoundType.E_EFFECT_TYPE, null, 1f, false, false, true);
    }

    private void Start()
    {
      this.labelNewShop.gameObject.SetActive(false);
      this.labelNewShop2.gameObject.SetActive(false);
      this.labelNewDeco.gameObject.SetActive(false);
      this.labelNewDeco2.gameObject.SetActive(false);
      if (this.NewEdit != null)
        this.NewEdit.SetActive(false);
      UIHelper.ChangeFont(this.gameObject);
      // Limits come from SettingData, with 100, 200, 150 and 10 passed as the second argument.
      // They are read once here, so label totals do not follow later setting changes.
      this.decoLandLimit = SettingData.GetSettingValueAsInteger("DecoLandLimit", 100);
      this.fenceLandLimit = SettingData.GetSettingValueAsInteger("FenceLandLimit", 200);
      this.floorLandLimit = SettingData.GetSettingValueAsInteger("FloorLandLimit", 150);
      this.melvatorMaxCount = SettingData.GetSettingValueAsInteger("MelvatorMaxCount", 10);
      if (this.LabelMelvatorCount != null)
        this.LabelMelvatorCount.text = string.Format("0/{0}", this.melvatorMaxCount);
      this.UpdateInstalledDecoLabel();
      this.UpdateLabelDP();
    }

    public void SetNewCountShop(int value)
    {
      this.newCountShop = value;
      this.ShowNewCountShopLabel();
    }

    public void ChangeNewCountShop(int delta)
    {
      this.newCountShop += delta;
      this.ShowNewCountShopLabel();
    }

    public void SetNewCountDeco(int value)
    {
      this.newCountDeco = value;
      this.ShowNewCountDecoLabel();
    }

    public void ChangeNewCountDeco(int delta)
    {
      this.newCountDeco += delta;
      this.ShowNewCountDecoLabel();
    }

    private void ShowNewCountShopLabel()
    {
      this.labelNewShop.gameObject.SetActive(this.newCountShop > 0);
      this.labelNewShop2.gameObject.SetActive(this.newCountShop > 0);
      if (this.newCountShop <= 0)
        return;
      this.labelNewShop.text = this.newCountShop.ToString();
      this.labelNewShop2.text = this.newCountShop.ToString();
      // Badge width follows the digit count of the text just set, looked up in newCountBgSize.
      this.newShop.width = this.newCountBgSize[this.labelNewShop.text.Length - 1];
      this.newShop2.width = this.newCountBgSize[this.labelNewShop2.text.Length - 1];
    }

    private void ShowNewCountDecoLabel()
    {
      this.labelNewDeco.gameObject.SetActive(this.newCountDeco > 0);
      this.labelNewDeco2.gameObject.SetActive(this.newCountDeco > 0);
      if (this.NewEdit != null)
        this.NewEdit.SetActive(this.newCountDeco > 0);
      if (this.newCountDeco <= 0)
        return;
      this.labelNewDeco.text = this.newCountDeco.ToString();
      this.labelNewDeco2.text = this.newCountDeco.ToString();
      this.newDeco.width = this.newCountBgSize[this.labelNewDeco.text.Length - 1];
      this.newDeco2.width = this.newCountBgSize[this.labelNewDeco2.text.Length - 1];
    }

    /// <summary>
    /// On the floor tab only the floor sprite shows; on other tabs the deco-limit and fence/road
    /// sprites show instead. Each reference is null-checked, so any that are unassigned are
    /// skipped.
    /// </summary>
    public void EnableDecoInstalledCount(bool value, bool isFloorTab)
    {
      if (this.ContainerDecoCount != null)
        this.ContainerDecoCount.SetActive(value);
      if (this.DecoLimitSprite != null)
        this.DecoLimitSprite.SetActive(!isFloorTab);
      if (this.DecoFenceRoadSprite != null)
        this.DecoFenceRoadSprite.SetActive(!isFloorTab);
      if (!(this.DecoFloorSprite != null))
        return;
      this.DecoFloorSprite.SetActive(isFloorTab);
    }

    /// <summary>
    /// Fence and Road share one counter, Floor has its own, and any other type except None counts
    /// as general decoration. deltaVal is signed, so -1 undoes one placement.
    /// </summary>
    public void UpdateInstalledDeco(int deltaVal, DecoType decoType)
    {
      if (decoType == DecoType.None)
        return;
      if (decoType == DecoType.Fence || decoType == DecoType.Road)
        this.installedFenceRoad += deltaVal;
      else if (decoType == DecoType.Floor)
        this.installedFloor += deltaVal;
      else
        this.installedDeco += deltaVal;
      this.UpdateInstalledDecoLabel();
    }

    private void UpdateInstalledDecoLabel()
    {
      if (this.LabelDecoCount != null)
        this.LabelDecoCount.text = string.Format("{0}/{1}", this.installedDeco, this.decoLandLimit);
      if (this.LabelFenceRoadCount != null)
        this.LabelFenceRoadCount.text = string.Format("{0}/{1}", this.installedFenceRoad, this.fenceLandLimit);
      if (!(this.LabelFloorCount != null))
        return;
      this.LabelFloorCount.text = string.Format("{0}/{1}", this.installedFloor, this.floorLandLimit);
    }

    public void EnableMelvatorInstalledCount(bool value)
    {
      if (!(this.ContainerMelvatorCount != null))
        return;
      this.ContainerMelvatorCount.SetActive(value);
    }

    /// <summary>
    /// The melvator counter changes even when its label is unassigned; only the text update is
    /// skipped.
    /// </summary>
    public void UpdateInstalledMelvator(int deltaVal)
    {
      this.installedMelvator += deltaVal;
      if (!(this.LabelMelvatorCount != null))
        return;
      this.LabelMelvatorCount.text = string.Format("{0}/{1}", this.installedMelvator, this.melvatorMaxCount);
    }

    /// <summary>
    /// A request to show the DP container becomes a hide below the user level from
    /// ShowGreenPointContainerLevel (7 passed as second argument); hiding is always allowed.
    /// </summary>
    public void SetActiveDPContainer(bool active)
    {
      if (active && User.Instance.Info.Level < SettingData.GetSettingValueAsInteger("ShowGreenPointContainerLevel", 7))
        active = false;
      if (!(this.DPContainer != null))
        return;
      this.DPContainer.SetActive(active);
    }

    private void UpdateLabelDP()
    {
      if (this.LabelDP == null)
        return;
      StaticObjects instance = StaticObjects.Instance;
      string normalColor = "59382BFF";
      // Uses NGUI colour tags, and used DP turns red only when it exceeds total. With UsingDP 12
      // and TotalDP 10, the text is "[E20000FF]12[-][59382BFF]/10".
      string dpColor = instance.UsingDP > instance.TotalDP ? "E20000FF" : normalColor;
      this.LabelDP.text = string.Format("[{0}]{1}[-][{2}]/{3}", dpColor, instance.UsingDP, normalColor, instance.TotalDP);
    }

    /// <summary>
    /// The sign of deltaDP picks the counter, and multiplier times its magnitude is the amount.
    /// Multiplier 2 with deltaDP -3 adds 6 to UsingDP, and deltaDP 5 adds 10 to TotalDP. A deltaDP
    /// of 0 changes neither counter but still refreshes the label.
    /// </summary>
    public void UpdateDP(int multiplier, int deltaDP)
    {
      int num = multiplier * Mathf.Abs(deltaDP);
      if (deltaDP < 0)
        StaticObjects.Instance.UsingDP += num;
      else if (deltaDP > 0)
        StaticObjects.Instance.TotalDP += num;
      this.UpdateLabelDP();
    }

    public void ShowDPInfo()
    {
      UIManager.Instance.Open<DPGreenPointInfoUI>();
    }
  }
}
