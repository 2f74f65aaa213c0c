/*
 * Drives one gacha theme card: its item preview, sale period, the buttons for free, ticket, cash
 * and multi-draw purchases, and the completion-reward claim. Init must run first. It stores the
 * GachaData, builds the sorted item list with per-item rarity and ownership maps, and fills the
 * deco sub-slots, which call back into OnClickSlot to preview an item. Purchases go from a Buy*
 * method through a confirmation dialog to ProcessGacha or ProcessGachaMany. These send the server
 * action, add a GachaAnimation component and, when it ends, open the result UI through
 * ShowGachaResult or ShowGachaResultMany. GachaManager.IsDoingGacha is raised on a successful buy
 * and lowered only after the result UI opens.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Melvator.Animation;
using Melvator.Data;
using Melvator.GameAction.Gacha;
using Melvator.Response;
using Melvator.Types;
using Melvator.UI.Large;
using Melvator.UI.small;
using Melvator.Util;
using Melvator.Farm;
using Melvator.GameEvent;
using Melvator.Analytics;
using Melvator.Action;
using Melvator.Model;

namespace Melvator.UI.Slot
{
    public class GachaContentSlot : MonoBehaviour
    {
        public UILabel LabelPeriod;
        public UILabel LabelThemeTitle;
        public GameObject MiniImage;
        public GameObject DeadLine;

        public List<GachaContentDecoSlot> Slot;

        public UIGrid GridBtn;
        public GameObject BtnByCash;
        public GameObject BtnByTicket;
        public GameObject BtnByCashMany;
        public GameObject BtnByFree;
        public GameObject BtnGetCompleteReward;
        public UILabel LabelPriceCash;
        public UILabel LabelPriceCashMany;
        public UILabel LabelPriceTicket;
        public UILabel LabelCompleteRewardDesc;
        public UILabel LabelCompleteReward;
        public UISprite IconCompleteReward;
        public Vector3 BtnGetCompleteRewardPosRight;
        public Vector3 BtnGetCompleteRewardPosCenter;

        public GameObject LabelClosed;

        public UISprite DecoIcon;
        public GameObject MelvatorInteract;
        public UILabel LabelTimeReduce;
        public GameObject Effect;

        public GameObject LabelDesc;
        public GameObject OwnIcon;
        public UIGrid GridStar;
        public List<GameObject> Star;

        public GameObject BgNameCount;
        public GameObject ContainerNameCount;
        public UILabel LabelDecoName;
        public UILabel LabelDecoCount;
        public UILabel LabelDP;
        public GameObject DPPlus;
        public GameObject DPMinus;

        public GameObject EventIcon;

        GachaAnimation gachaAnimation;
        GachaUI gachaUI;

        /// <summary>
        /// State captured by Init and read by every later handler. isClosed hides all buy buttons,
        /// and index is the position passed back to GachaUI for previews.
        /// </summary>
        GachaData data;
        bool isClosed;

        /// <summary>
        /// Items of this gacha sorted by numeric Id; positions here match the deco sub-slot
        /// indices. Both maps below are keyed by each item's DataId.
        /// </summary>
        List<GachaItemData> gachaItemData;
        Dictionary<string, int> rarityCount;
        Dictionary<string, bool> isOwn;
        int index;

        public void Init(GachaUI gachaUI, GachaData data, bool isClosed, int index)
        {
            gameObject.SetActive(true);

            this.gachaUI = gachaUI;
            this.data = data;
            this.isClosed = isClosed;
            this.index = index;

            LabelDesc.gameObject.SetActive(true);
            Effect.SetActive(false);
            DecoIcon.gameObject.SetActive(false);
            LabelTimeReduce.gameObject.SetActive(false);
            MelvatorInteract.SetActive(false);
            OwnIcon.SetActive(false);
            for (int i = 0; i < Star.Count; ++i)
            {
                Star[i].SetActive(false);
            }
            BgNameCount.SetActive(false);

            // Keeps only the items whose GachaId equals this gacha's Id; an empty result leaves
            // every sub-slot hidden.
            gachaItemData = ConstData.Instance.GachaItem.FindAll(delegate(GachaItemData x)
            {
                return data.Id.Equals(x.GachaId);
            });
            // Sorts numerically rather than as strings, so Id "9" comes before "10". int.Parse
            // throws if an Id is not an integer.
            gachaItemData.Sort(delegate(GachaItemData x, GachaItemData y)
            {
                int idX = int.Parse(x.Id);
                int idY = int.Parse(y.Id);
                if (idX > idY)
                    return 1;
                if (idX < idY)
                    return -1;
                return 0;
            });

            rarityCount = new Dictionary<string, int>();
            isOwn = new Dictionary<string, bool>();
            for (int i = 0; i < gachaItemData.Count; ++i)
            {
                int rarity = 0;
                // Rarity becomes the number of stars lit in the preview: Normal 1, Rare 2, Srare
                // 3, and any other value 0.
                switch (gachaItemData[i].Rarity)
                {
                    case RarityType.Normal:
                        rarity = 1;
                        break;
                    case RarityType.Rare:
                        rarity = 2;
                        break;
                    case RarityType.Srare:
                        rarity = 3;
                        break;
                }
                // Dictionary.Add throws if two items of one gacha share a DataId.
                rarityCount.Add(gachaItemData[i].DataId, rarity);
                isOwn.Add(gachaItemData[i].DataId, false);
            }
            // An item counts as owned when any facility the user has carries the same DataId. The
            // nested loop costs facilities times items.
            foreach (KeyValuePair<string, FacilityModel> f in Farm.User.Instance.Facility)
            {
                for (int i = 0; i < gachaItemData.Count; ++i)
                {
                    string facilityId = gachaItemData[i].DataId;
                    if (facilityId.Equals(f.Value.DataId))
                        isOwn[facilityId] = true;
                }
            }

            LabelPeriod.gameObject.SetActive(!data.IsPermanent);
            if (!data.IsPermanent)
            {
                // Both dates are parsed and converted to local time before formatting, so the
                // shown day depends on the device's time zone.
                System.DateTime openTime = System.DateTime.Parse(data.OpenDate).ToLocalTime();
                string strOpen = L.Format("YYMMDD", openTime.Year, openTime.Month, openTime.Day);
                System.DateTime closeTime = System.DateTime.Parse(data.CloseDate).ToLocalTime();
                string strClose = L.Format("YYMMDD", closeTime.Year, closeTime.Month, closeTime.Day);
                LabelPeriod.text = string.Format("{0} ~ {1} {2}", strOpen, strClose, L.Get("Sell.Limited"));

                // DeadLine is shown only on the closing day itself, found by comparing today's
                // local short date string with the close time's.
                string strToday = System.DateTime.Today.ToShortDateString();
                if (DeadLine != null)
                    DeadLine.SetActive(strToday.Equals(closeTime.ToShortDateString()));
            }

            LabelThemeTitle.text = L.Get(System.String.Format("GachaId.{0}", data.Id));

            Profile.SetImageByMapping(this, MiniImage, data.MiniImgFilename);

            RefreshBtnList();

            // Sub-slots beyond the item count are hidden. If there are more items than sub-slots,
            // the extra items get no sub-slot.
            for (int i = 0; i < Slot.Count; ++i)
            {
                Slot[i].gameObject.SetActive(i < gachaItemData.Count);
                if (i < gachaItemData.Count)
                {
                    string facilityId = gachaItemData[i].DataId;
                    Slot[i].SetInfo(this, i, gachaItemData[i], isOwn[facilityId], rarityCount[facilityId]);
                }
            }
        }

        /// <summary>
        /// Derives every button's visibility from the user's draw history, ticket count and claimed
        /// rewards. It runs from Init and again after a completion reward is claimed.
        /// </summary>
        void RefreshBtnList()
        {
            // Sums the counts of every entry recorded under this gacha's id. A missing dictionary
            // or key leaves the total at 0.
            int buyCount = 0;
            if (Farm.User.Instance.GachaDecoBuyCount != null
                && Farm.User.Instance.GachaDecoBuyCount.ContainsKey(data.Id))
            {
                foreach (KeyValuePair<string, int> p in Farm.User.Instance.GachaDecoBuyCount[data.Id])
                {
                    buyCount += p.Value;
                }
            }

            // Free while draws so far are fewer than FirstFree. With FirstFree 1 and buyCount 0
            // this gives 1 > 0, so only the free button shows; after one draw it gives 0 and the
            // paid buttons appear.
            bool isFree = (data.FirstFree - buyCount) > 0;

            BtnByFree.SetActive(!isClosed && isFree);

            // Cash and ticket buttons exclude each other: with at least one ticket only the ticket
            // button shows, with none only the cash button.
            BtnByCash.SetActive(!isClosed && !isFree && Farm.User.Instance.Info.GachaTicket <= 0);
            BtnByTicket.SetActive(!isClosed && !isFree && Farm.User.Instance.Info.GachaTicket > 0);
            
            if (BtnByCashMany != null)
                BtnByCashMany.SetActive(!isClosed && !isFree);

            // The completion-reward button ignores isClosed, so a closed gacha can still offer an
            // unclaimed reward. In that case it is centred, since no buy button is active beside
            // it.
            BtnGetCompleteReward.SetActive(!isFree
                && (Farm.User.Instance.GachaCompleteReward == null
                || !Farm.User.Instance.GachaCompleteReward.Contains(data.Id)));
            if (BtnGetCompleteReward.activeSelf)
            {
                BtnGetCompleteReward.transform.localPosition = isClosed ? BtnGetCompleteRewardPosCenter : BtnGetCompleteRewardPosRight;
            }

            LabelPriceCash.text = data.Cash.ToString();
            LabelPriceTicket.text = data.TicketPrice.ToString();
            if (LabelPriceCashMany != null)
                LabelPriceCashMany.text = data.CashMany.ToString();

            string[] spriteName = { "10700000", "10700010", "10700020", "10700030" };
            int[] melvatorPoint = { data.MelvatorPoint, data.MelvatorPoint2, data.MelvatorPoint3, data.MelvatorPoint4 };
            // The last positive point value wins: points {0, 5, 0, 8} give label 8 with sprite
            // "10700030". If none is positive, both widgets keep their previous contents.
            for (int i = 0; i < melvatorPoint.Length; ++i)
            {
                if (melvatorPoint[i] <= 0)
                    continue;

                LabelCompleteReward.text = melvatorPoint[i].ToString();
                IconCompleteReward.spriteName = spriteName[i];
            }

            // The closed label appears only when the button row is otherwise empty.
            LabelClosed.SetActive(isClosed && !BtnGetCompleteReward.activeSelf);
        }

        /// <summary>
        /// index is the position in gachaItemData, the same i that Init passed to each sub-slot's
        /// SetInfo.
        /// </summary>
        public void OnClickSlot(int index)
        {
            StartCoroutine(OnClickSlotCoroutine(index));
        }
        /// <summary>
        /// Fills the preview area for one item. The local data shadows the GachaData field and
        /// holds the clicked GachaItemData.
        /// </summary>
        IEnumerator OnClickSlotCoroutine(int index)
        {
            GachaItemData data = gachaItemData[index];

            DecoIcon.gameObject.SetActive(true);
            LabelDesc.SetActive(false);

            UIHelper.SetDecoIcon(DecoIcon, data.DataId, 1.6666666f, false, false);

            bool isInteract = false;
            FacilityData facilityData = null;
            // The interaction marker is shown for chairs, beds and water pools only. An item
            // without facility data shows neither this marker nor the time-reduce label.
            if (ConstData.Instance.Facility.TryGetValue(data.DataId, out facilityData))
            {
                isInteract = (facilityData.DecoType == DecoType.Chair
                            || facilityData.DecoType == DecoType.Bed
                            || facilityData.DecoType == DecoType.Waterpool);
            }
            MelvatorInteract.SetActive(isInteract);

            // Only SRare items with at least one IntParams value show the time-reduce label and
            // effect, using IntParams[0] as the format argument.
            if (facilityData != null && facilityData.Rank == Deco_Rank.SRare
                && facilityData.IntParams != null && facilityData.IntParams.Count > 0)
            {
                LabelTimeReduce.gameObject.SetActive(true);
                LabelTimeReduce.text = L.Format("Gacha.Deco.TimeReduce", facilityData.IntParams[0]);
                Effect.SetActive(true);
            }
            else
            {
                LabelTimeReduce.gameObject.SetActive(false);
                Effect.SetActive(false);
            }

            OwnIcon.SetActive(isOwn[data.DataId]);

            // Lights as many stars as the rarity computed in Init, so a Rare item lights the first
            // two.
            for (int i = 0; i < Star.Count; ++i)
            {
                Star[i].SetActive(i < rarityCount[data.DataId]);
            }
            GridStar.Reposition();

            // The name and count panel is filled one frame later, after the star grid has been
            // repositioned.
            yield return null;

            BgNameCount.SetActive(true);

            LabelDecoName.text = L.Facility(data.DataId);
            LabelDecoCount.text = string.Format("x {0}", L.Format("GiftBoxCount", data.Count));

            // Without facility data, the DP label and its sign icons keep whatever the previous
            // preview left.
            if (facilityData != null)
            {
                bool visible = facilityData.GreenPoint != 0;
                LabelDP.gameObject.SetActive(visible);
                if (visible) 
                {
                    // The label shows the magnitude only, and DPPlus or DPMinus carries the sign:
                    // GreenPoint -3 shows 3 with the minus icon.
                    LabelDP.text = Mathf.Abs(facilityData.GreenPoint).ToString();
                    DPPlus.SetActive(facilityData.GreenPoint > 0);
                    DPMinus.SetActive(facilityData.GreenPoint < 0);
                }
            }

            bool isEvent = Melvator.Util.Event.IsEventDeco(Melvator.Farm.User.Instance.HarvestInfo, data.DataId);
            EventIcon.SetActive(isEvent);
            // Event decos shift the name/count container 30 units along x; others put it back at
            // the origin.
            Vector3 positionNameCount = isEvent ? new Vector3(30f, 0f, 0f) : Vector3.zero;
            ContainerNameCount.transform.localPosition = positionNameCount;
        }

        public void OnShowPreview()
        {
            gachaUI.OnShowPreview(index);
        }

        /// <summary>
        /// Each Buy* method opens a confirmation dialog and hands it the matching Process* method
        /// as an EventDelegate. The purchase request is sent only if the dialog invokes it.
        /// </summary>
        public void BuyWithCash()
        {
            GachaCheckBuyUI part = UIManager.Instance.Open<GachaCheckBuyUI>();
            if (part != null)
            {
                part.Show(GachaBuyType.Cash, data.Cash, new EventDelegate(ProcessGachaCash));
            }
        }
        public void BuyWithTicket()
        {
            GachaCheckBuyUI part = UIManager.Instance.Open<GachaCheckBuyUI>();
            if (part != null)
            {
                part.Show(GachaBuyType.Ticket, data.TicketPrice, new EventDelegate(ProcessGachaTicket));
            }
        }
        public void BuyWithCashMany() 
        {
            GachaCheckBuyManyUI part = UIManager.Instance.Open<GachaCheckBuyManyUI>();
            if (part != null)
            {
                part.Show(data.CashMany, new EventDelegate(ProcessGachaCashMany));
            }
        }

        /// <summary>
        /// Free draws start the request directly, with no confirmation dialog.
        /// </summary>
        public void ProcessGachaFree()
        {
            StartCoroutine(ProcessGacha(GachaBuyType.Free));
        }

        public void ProcessGachaCash()
        {
            StartCoroutine(ProcessGacha(GachaBuyType.Cash));
        }
        public void ProcessGachaTicket()
        {
            StartCoroutine(ProcessGacha(GachaBuyType.Ticket));
        }

        /// <summary>
        /// Sends one draw of the given type. The indicator shown here is hidden in both the success
        /// and the failure callback.
        /// </summary>
        IEnumerator ProcessGacha(GachaBuyType type)
        {
            UIManager.Instance.ShowIndicator();
            
            ActionHelper<ResponseGachaBuy> helper = new ActionHelper<ResponseGachaBuy>(
                new GachaBuyAction(Farm.User.Instance.Context, type, data.Id) {
                    GameObject = gameObject
                },
                false,
                false
            );

            yield return helper.StartCoroutine(delegate(ResponseGachaBuy response)
            {
                UIManager.Instance.HideIndicator();

                // 이벤트 운영 가챠 직전 시스템 점검용(더 이상 가챠를 돌리지 못하게 함)
                if (Farm.Farm.Instance.GachaManager != null)
                    Farm.Farm.Instance.GachaManager.IsDoingGacha = true;
                
                // The animation is added as a component on this card and calls ShowGachaResult
                // with the facility id, type and count when it ends. SetGachaAnimSkipTrigger
                // reaches it through this field.
                gachaAnimation = gameObject.AddComponent<GachaAnimation>();
                gachaAnimation.Init(
                    ShowGachaResult,
                    helper.Response.FacilityId,
                    type,
                    helper.Response.Count);

                gachaAnimation.StartAnimation();

                // 애널리틱스
                Melvator.Analytics.Logger.Deco.GachaBuy(helper.Response.FacilityId, data.Cash);
                // Cash spending is reported only for Cash draws. Free and Ticket draws report just
                // the deco earn and an earn event of 1.
                if (type == GachaBuyType.Cash)
                {
                    Melvator.Analytics.Logger.CashUsage.Common("gacha", data.Id, data.Cash);
                    Farm.User.Instance.EventSpendCurrency(gameObject, "10200000", data.Cash);
                }

                GameEvent.GameEvent.OnDecoEarn(gameObject, new CommonEventArgs(helper.Response.FacilityId));

                Farm.User.Instance.EventEarnCurrency(gameObject, "10600000", 1, true);

                // 앱 리뷰 쓰기 이벤트 (krs-s3rank 이상일때만)
                FacilityData fd = null;
				if (ConstData.Instance.Facility.TryGetValue(helper.Response.FacilityId, out fd)
				    && fd.Rank == Deco_Rank.SRare)
				{
					Farm.Farm.Instance.TryToShowAppReviewDialogForKakao();
				}

                return true;
            },
            delegate(ResponseGachaBuy response)
            {
                UIManager.Instance.HideIndicator();

                // Only InvalidPeriod is handled here, with its own message and a true return;
                // every other result returns false.
                if (response.Result == ResultType.InvalidPeriod)
                {
                    string title = L.Get("ResultType.InvalidPeriod");
                    CommonUI.Show(title, L.Get("ResultType.InvalidPeriod.Gacha.Text"));
                    return true;
                }

                return false;
            },
            false);
        }

        /// <summary>
        /// Callback from GachaAnimation. It removes the finished component, closes the gacha list
        /// and opens the result screen, and only then clears IsDoingGacha, so the flag stays set
        /// for the whole animation.
        /// </summary>
        void ShowGachaResult(string facilityId, GachaBuyType type, int earnedCount)
        {
            Destroy(gachaAnimation);
            gachaAnimation = null;
            gachaUI.OnClose();

            GachaResultUI part = UIManager.Instance.Open<GachaResultUI>();
            if (part != null)
            {
                part.Init(facilityId, type, data.Id, earnedCount);
            }

            // 이벤트 운영 가챠 직전 시스템 점검용(가챠 결과까지 보고 나가게 함)
            if (Farm.Farm.Instance.GachaManager != null)
                Farm.Farm.Instance.GachaManager.IsDoingGacha = false;
        }
        
        //////////////////////////////////////////////////
        // Gacha Many
        //////////////////////////////////////////////////
        void ShowGachaResultMany(List<string> decoIds, GachaBuyType type, List<int> earnedCounts)
        {
            // Mirrors ShowGachaResult with lists of ids and counts, closing the list before
            // opening GachaResultManyUI.
            Destroy(gachaAnimation);
            gachaAnimation = null;
            gachaUI.OnClose();

            GachaResultManyUI part = UIManager.Instance.Open<GachaResultManyUI>();
            if (part != null)
            {
                part.Init(decoIds, type, data.Id, earnedCounts);
            }

            // 이벤트 운영 가챠 직전 시스템 점검용(가챠 결과까지 보고 나가게 함)
            if (Farm.Farm.Instance.GachaManager != null)
                Farm.Farm.Instance.GachaManager.IsDoingGacha = false;
        }
        public void ProcessGachaCashMany() 
        {
            StartCoroutine(ProcessGachaMany(GachaBuyType.CashMany));
        }
        /// <summary>
        /// Multi-draw counterpart of ProcessGacha. It always reports CashMany spending, and its
        /// failure callback treats no result specially.
        /// </summary>
        IEnumerator ProcessGachaMany(GachaBuyType type) 
        {

            UIManager.Instance.ShowIndicator();

            ActionHelper<ResponseGachaBuyMany> helper = new ActionHelper<ResponseGachaBuyMany>(
                new GachaBuyManyAction(Farm.User.Instance.Context, type, data.Id) {
                    GameObject = gameObject
                },
                false,
                false
            );

            yield return helper.StartCoroutine(delegate(ResponseGachaBuyMany response)
            {
                UIManager.Instance.HideIndicator();

                // 이벤트 운영 가챠 직전 시스템 점검용(더 이상 가챠를 돌리지 못하게 함)
                if (Farm.Farm.Instance.GachaManager != null)
                    Farm.Farm.Instance.GachaManager.IsDoingGacha = true;
                
                gachaAnimation = gameObject.AddComponent<GachaAnimation>();
                gachaAnimation.Init(
                    ShowGachaResultMany,
                    response.FacilityIds,
                    type,
                    response.Counts);
                
                gachaAnimation.StartAnimation();
                
                // 애널리틱스
                Melvator.Analytics.Logger.Deco.GachaBuyMany(response.FacilityIds, data.CashMany);
                Melvator.Analytics.Logger.CashUsage.Common("gacha_many", data.Id, data.CashMany);
                Farm.User.Instance.EventSpendCurrency(gameObject, "10200000", data.CashMany);

                // Once one SRare is found, hasSR skips further rank lookups, so the review dialog
                // is tried at most once per multi-draw while every id still raises OnDecoEarn.
                bool hasSR = false;
                for (int i = 0; i < response.FacilityIds.Count; ++i)
                {
                    GameEvent.GameEvent.OnDecoEarn(gameObject, new CommonEventArgs(response.FacilityIds[i]));

                    // 앱 리뷰 쓰기 이벤트 (krs-s3rank 이상일때만)
                    FacilityData fd = null;
                    if (!hasSR && ConstData.Instance.Facility.TryGetValue(response.FacilityIds[i], out fd)
                        && fd.Rank == Deco_Rank.SRare)
                    {
                        hasSR = true;
                    }
                }

                if (hasSR)
                {
                    Farm.Farm.Instance.TryToShowAppReviewDialogForKakao();
                }

                // The earn event counts one per returned id, so ten ids give 10.
                Farm.User.Instance.EventEarnCurrency(gameObject, "10600000", response.FacilityIds.Count, true);

                return true;
            },
            delegate(ResponseGachaBuyMany response)
            {
                UIManager.Instance.HideIndicator();

                return false;
            },
            false);
        }

        public void GetCompleteReward()
        {
            StartCoroutine(GetCompleteRewardCoroutine());
        }

        /// <summary>
        /// Has an effect only while an animation exists, between a successful buy and
        /// ShowGachaResult or ShowGachaResultMany destroying it.
        /// </summary>
        public void SetGachaAnimSkipTrigger()
        {
            if (gachaAnimation != null)
                gachaAnimation.SetAnimSkipTrigger();
        }

        /// <summary>
        /// Claims the completion reward for this gacha. On success the button list is rebuilt
        /// before the alert opens.
        /// </summary>
        IEnumerator GetCompleteRewardCoroutine()
        {
            UIManager.Instance.ShowIndicator();

            ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(
                new GachaGetCompleteRewardAction(Farm.User.Instance.Context, data.Id) {
                    GameObject = gameObject
                },
                false,
                false
            );

            yield return helper.StartCoroutine(delegate(ResponseBase response)
            {
                UIManager.Instance.HideIndicator();

                RefreshBtnList();

                AlertUI part = UIManager.Instance.Open<AlertUI>();
                if (part != null)
                {
                    part.Show(L.Get("Gacha.GetCompleteReward.Ok"));
                }
                
                return true;
            },
            delegate(ResponseBase response)
            {
                UIManager.Instance.HideIndicator();

                // NotEnoughItem and AlreadyCompleted each get their own alert and a true return;
                // any other result returns false.
                if (response.Result == ResultType.NotEnoughItem)
                {
                    AlertUI part = UIManager.Instance.Open<AlertUI>();
                    if (part != null)
                    {
                        part.Show(L.Get("Gacha.GetCompleteReward.Impossible"));
                    }
                    return true;
                }
                else if (response.Result == ResultType.AlreadyCompleted)
                {
                    AlertUI part = UIManager.Instance.Open<AlertUI>();
                    if (part != null)
                    {
                        part.Show(L.Get("Gacha.GetCompleteReward.AlreadyDone"));
                    }
                    return true;
                }

                return false;
            },
            false);
        }
    }
}
