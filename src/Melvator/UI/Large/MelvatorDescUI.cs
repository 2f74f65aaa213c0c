/*
 * Shows one Melvator from the Melvator shop at a time, with previous and next buttons to step through
 * the rest. Init builds the list from shop entries, leaves out the factory, keeps only the first
 * entry for each object id, and starts at the requested id. If there are no entries or the id is
 * missing, the panel closes.
 */
using UnityEngine;
using Melvator.UI.Slot;
using System.Collections.Generic;
using Melvator.Data;
using Melvator.UI.Screen;

namespace Melvator.UI.Large
{
  public class MelvatorDescUI : UIBase
  {
    public MelvatorDescSlot Slot;
    public GameObject BtnPrev;
    public GameObject BtnNext;

    private List<SalesInformationData> data;
    /// <summary>
    /// -1 means the requested id has not been found; Init closes the panel if it is still -1 after
    /// searching.
    /// </summary>
    private int currentIdx = -1;

    public override void OnBackBtn()
    {
      Close();
    }

    public void Close()
    {
      UIManager.Instance.Close(this, string.Empty);
      // Brings the bottom bar back up as this panel closes.
      FarmUI.Instance.bottom.SlideUp();
    }

    public void Init(string dataId)
    {
      List<SalesInformationData> srcData = ConstData.Instance.SalesInformation.FindAll(x => x.ShopType == ShopType.Melvator && x.ObjectId != Define.MelvatorFactoryId);

      if (srcData == null || srcData.Count <= 0)
      {
        Close();
        return;
      }

      HashSet<string> _isHas = new HashSet<string>();
      data = new List<SalesInformationData>();

      // Keeps the first entry per object id, so an id listed several times yields one page in its
      // first position.
      for (int i = 0; i < srcData.Count; i++)
      {
        if (_isHas.Contains(srcData[i].ObjectId))
          continue;
        _isHas.Add(srcData[i].ObjectId);
        data.Add(srcData[i]);
      }

      for (int i = 0; i < data.Count; i++)
      {
        if (data[i].ObjectId == dataId)
        {
          currentIdx = i;
          break;
        }
      }

      if (currentIdx == -1)
      {
        Close();
        return;
      }

      UpdateInfo();
    }

    private void UpdateInfo()
    {
      Slot.SetSlot(data[currentIdx].ObjectId);

      SetBtn();
    }

    private void SetBtn()
    {
      // Each button is hidden at its end of the list, and OnPrev and OnNext also refuse to step
      // past the ends.
      BtnPrev.SetActive(currentIdx > 0);
      BtnNext.SetActive(currentIdx < data.Count - 1);
    }

    public void OnPrev()
    {
      if (currentIdx <= 0)
        return;

      currentIdx--;

      UpdateInfo();
    }

    public void OnNext()
    {
      if (currentIdx >= data.Count - 1)
        return;

      currentIdx++;

      UpdateInfo();
    }
  }
}
