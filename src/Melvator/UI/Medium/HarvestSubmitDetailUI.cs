/*
 * Breaks the EP from one harvest submission into basic EP, a submission bonus and a decoration
 * boost, then shows their sum. ShowInfo shows this breakdown only when basic EP is positive;
 * otherwise it shows the no-bonus label. The coroutine fills each optional section, hides a
 * section whose BonusInfo is null, and repositions the table before it writes the total.
 */
using UnityEngine;
using System.Collections;
using Melvator.Response;
using Melvator.Util;
using System.Collections.Generic;
using Melvator.Data;

namespace Melvator.UI.Medium
{
    public class HarvestSubmitDetailUI : UIBase
    {
        public GameObject ContainerTotal;
        public UITable Table;
        public UILabel LabelEPBasic;
        public GameObject ContainerBonus;
        public UILabel LabelEPBonusDesc;
        public UILabel LabelEPBonus;
        public GameObject ContainerBoostDeco;
        public UIGrid GridDeco;
        public List<UISprite> DecoIcon;
        public GameObject GachaTheme;
        public UILabel LabelEPBoostDecoDesc;
        public UILabel LabelEPBoostDeco;
        public UILabel LabelEPTotal;
        public UISprite EffectLabelEPTotal;
        public GameObject LabelNoBonus;

        public HarvestSubmitDetailUI()
        {

        }

        public void Close()
        {
            UIManager.Instance.Close(this);
        }

        public void ShowInfo(int basicEP, BonusInfo submitInfo, BonusInfo boostDecoInfo)
        {
            bool hasBonus = basicEP > 0;
            ContainerTotal.SetActive(hasBonus);
            LabelNoBonus.SetActive(!hasBonus);
            if (hasBonus)
            {
                StartCoroutine(ShowInfoCoroutine(basicEP, submitInfo, boostDecoInfo));
            }
        }

        private IEnumerator ShowInfoCoroutine(int basicEP, BonusInfo submitInfo, BonusInfo boostDecoInfo)
        {
            LabelEPBasic.text = string.Format("{0} point", StringHelper.Numbering(basicEP));
            int submitEP = 0;
            ContainerBonus.SetActive(submitInfo != null);
            if (submitInfo != null)
            {
                // The rate is shown as the percentage above 100, so an EPRate of 120 appears as
                // 20.
                LabelEPBonusDesc.text = L.Format("Harvest.SubmitDetail.Bonus.Desc", submitInfo.Count, submitInfo.EPRate - 100);
                LabelEPBonus.text = string.Format("+ {0} point", StringHelper.Numbering(submitInfo.EPBonus));
                submitEP = submitInfo.EPBonus;
            }

            int boostDecoEP = 0;
            ContainerBoostDeco.SetActive(boostDecoInfo != null);
            if (boostDecoInfo != null)
            {
                LabelEPBoostDeco.text = string.Format("+ {0} point", StringHelper.Numbering(boostDecoInfo.EPBonus));
                boostDecoEP = boostDecoInfo.EPBonus;
                // A boost with a DecoId shows one icon for each counted decoration. Without a
                // DecoId it is treated as a theme boost: the icon grid is hidden and the gacha's
                // main image is loaded.
                if (!string.IsNullOrEmpty(boostDecoInfo.DecoId))
                {
                    LabelEPBoostDecoDesc.text = L.Format("Harvest.SubmitDetail.Deco.Desc", boostDecoInfo.Count, boostDecoInfo.EPRate - 100);
                    for (int i = 0; i < DecoIcon.Count; i++)
                    {
                        // Only the first Count icons are shown; with a Count of 2 and five icons,
                        // indices 0 and 1 stay active.
                        DecoIcon[i].gameObject.SetActive(i < boostDecoInfo.Count);
                        if (i < boostDecoInfo.Count)
                        {
                            UIHelper.SetDecoIcon(DecoIcon[i], boostDecoInfo.DecoId, 0.5f);
                        }
                    }
                    GridDeco.Reposition();

                    yield return null;
                }
                else
                {
                    GridDeco.gameObject.SetActive(false);
                    LabelEPBoostDecoDesc.text = L.Format("Harvest.SubmitDetail.Deco.Theme.Desc", boostDecoInfo.EPRate - 100);
                    GachaData gachaData;
                    // If the gacha id is not in ConstData, the theme image is left as it was.
                    if (ConstData.Instance.Gacha.TryGetValue(boostDecoInfo.GachaId, out gachaData))
                    {
                        Profile.SetImageByMapping(this, GachaTheme, gachaData.MainImgFilename, null);
                    }
                }
            }
            
            Table.Reposition();

            yield return null;

            // The total is the sum of the three parts, and an absent section counts as 0.
            LabelEPTotal.text = string.Format("{0} point", StringHelper.Numbering(basicEP + submitEP + boostDecoEP));
            // The effect sprite's height is the label's width plus 36; a width of 120 gives 156.
            EffectLabelEPTotal.height = LabelEPTotal.width + 36;
        }
    }
}
