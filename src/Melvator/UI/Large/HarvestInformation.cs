/*
 * Fills a harvest-event information panel. Init picks the current event and its settings;
 * LoadData, which runs once, loads the banner and then, in Callback, shows the story button, three
 * required facilities and up to four point-boosting entries. Each facility's installed or unlock
 * state is recorded in order so the press handlers can show a matching balloon, and the boost
 * entries are sorted so the gacha theme comes last. The tables are then repositioned over two
 * frames so the background fits the content.
 */
using UnityEngine;
using System.Collections.Generic;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Util;
using Melvator.Struct;

namespace Melvator.UI.Large
{
    public class HarvestInformation : MonoBehaviour
    {
        public FarmShopBalloon BalloonFacility, BalloonBoostDeco;
        public UITable TableMain;
        public GameObject MainImage, BtnStory;
        public UISprite BgDynamic;
        public UITable TableSub;
        public UISprite FacilityIcon1, FacilityIcon2, FacilityIcon3;
        public UILabel LabelFacilityName1, LabelFacilityName2, LabelFacilityName3;
        public List<UILabel> LabelDecoName,LabelDecoEffect;
        public List<UISprite> DecoIcon;
        public GameObject GachaThemeIcon;
        /// <summary>
        /// State of each required facility, kept in the order Facility1..3 were set.
        /// </summary>
        private enum FacilityState { Installed, NotInstalled, NotUnlocked}
        private List<FacilityState> facilityState = new List<FacilityState>();
        private bool isLoaded;
        private EventInfo eventInfo;
        private HarvestSettingData eventData;
        private List<HarvestBoostDecoData> decoData;

        /// <summary>
        /// Init must run before LoadData, because the loader and Callback read eventData.
        /// </summary>
        public void Init()
        {
            this.eventInfo = User.Instance.HarvestInfo;
            this.eventData = EventConstData.Instance.HarvestSetting[this.eventInfo.Number];
        }

        public void LoadData()
        {
            // Prevents reloading; Callback appends to facilityState, so it must run only once.
            if (this.isLoaded)
            {
                return;
            }
            this.isLoaded = true;
            // Callback runs after the banner image has been set by mapping.
            Profile.SetImageByMapping(this, 
                                      this.MainImage, 
                                      KeyCombineHelper.GetKeyHarvestBannerMain(this.eventData.Id),
                                      new EventDelegate(Callback));
        }

        private void Callback()
        {
            // The story button shows only while the event is in its Main state and has a story.
            this.BtnStory.SetActive(this.eventInfo.State == EventState.Main && this.eventData.HasStory());
            SetFacilities();

            this.decoData = EventConstData.Instance.HarvestBoostDeco.FindAll(x => x.EventId == this.eventInfo.Number);
            // Entries are laid out only when there are at most four; otherwise the slots keep
            // their current content.
            if (this.decoData != null && this.decoData.Count <= 4)
            {
                // Entries with a GachaId go after the others, and the rest sort by Id parsed as an
                // int, so "12" comes before "103".
                this.decoData.Sort(delegate(HarvestBoostDecoData x, HarvestBoostDecoData y)
                {
                    if(x.GachaId > 0)
                        return 1;

                    if(y.GachaId > 0)
                        return -1;

                    int decoIdx1 = int.Parse(x.Id);
                    int decoIdx2 = int.Parse(y.Id);

                    if(decoIdx1 < decoIdx2)
                        return -1;
                    else if(decoIdx1 > decoIdx2)
                        return 1;
                    else
                        return 0;
                });
                for (int i = 0; i < this.decoData.Count; i++)
                {
                    // All entries but the last are shop decorations; the last one is shown as the
                    // gacha theme, using its images and name.
                    if (i < this.decoData.Count - 1)
                    {
                        UIHelper.SetDecoIcon(this.DecoIcon[i], this.decoData[i].DecoId, 0.83f);
                        this.LabelDecoName[i].text = L.Facility(this.decoData[i].DecoId);
                        // Shows the first rate less 100, so a rate of 120 displays as 20.
                        this.LabelDecoEffect[i].text = L.Format("Harvest.Info.Deco.Point", this.decoData[i].EPRate[0] - 100);

                    }
                    else
                    {
                        GachaData gachaData;
                        if (ConstData.Instance.Gacha.TryGetValue(this.decoData[i].GachaId, out gachaData))
                        {
                            Profile.SetImageByMapping(this, 
                                                      this.DecoIcon[i].gameObject, 
                                                      gachaData.MainImgFilename);
                            Profile.SetImageByMapping(this,
                                                      this.GachaThemeIcon,
                                                      gachaData.MiniImgFilename);
                            this.LabelDecoName[i].text = L.Format("Event.GachaName", L.Get("GachaId." + this.decoData[i].GachaId));
                            this.LabelDecoEffect[i].text = L.Format("Harvest.Info.Deco.Point", this.decoData[i].EPRate[0] - 100);

                        }
                    }
                }
            }
            StartCoroutine(TableReposition());
        }

        private System.Collections.IEnumerator TableReposition()
        {
            yield return null;
            this.TableSub.Reposition();
            // Waits a frame so the sub table's children are laid out, sizes the background to
            // their height plus 50, then waits again before placing the main table around it.
            this.BgDynamic.height = (int)NGUIMath.CalculateRelativeWidgetBounds(this.TableSub.transform).size.y +50;
            yield return null;
            this.TableMain.Reposition();
        }

        private void SetFacilities()
        {
            this.SetFacility(this.FacilityIcon1, this.LabelFacilityName1, this.eventData.FacilityId1);
            this.SetFacility(this.FacilityIcon2, this.LabelFacilityName2, this.eventData.FacilityId2);
            this.SetFacility(this.FacilityIcon3, this.LabelFacilityName3, this.eventData.FacilityId3);
        }

        /// <summary>
        /// Facilities the player lacks are greyed out. They count as NotInstalled once the player's
        /// level reaches the sales unlock level, and as NotUnlocked otherwise.
        /// </summary>
        private void SetFacility(UISprite facility, UILabel name, string facilityId)
        {
            UIHelper.SetFacilityIcon(facility, facilityId, 0.875f);
            name.text = L.Facility(facilityId);
            if (User.Instance.IsFacilityExist(facilityId))
            {
                this.facilityState.Add(FacilityState.Installed);
            }
            else
            {
                facility.color = new Color(0.58f,0.58f,0.58f);
                SalesInformationData data = ConstData.Instance.SalesInformation.Find(x => x.ObjectId == facilityId);
                if((int)User.Instance.Info.Level >= data.UnlockLevel)
                {
                    this.facilityState.Add(FacilityState.NotInstalled);
                }
                else
                {
                    this.facilityState.Add(FacilityState.NotUnlocked);
                }
            }
        }

        public void OnPressFacility(GameObject facility)
        {
            // The GameObject name "FacilityN" gives the 1-based slot N; the facility id is the
            // part of the icon's sprite name after the first dot.
            int index = int.Parse(facility.name.Replace("Facility", string.Empty).Trim());
            UISprite icon = facility.GetComponent<UISprite>();
            string facilityId = icon.spriteName.Split('.')[1];
            string desc = string.Empty;
            switch (this.facilityState[index - 1])
            {
                case FacilityState.Installed:
                    desc = L.Get("Harvest.Info.Facility.Installed");
                    break;
                case FacilityState.NotInstalled:
                    desc = L.Get("Harvest.Info.Facility.Unlocked");
                    break;
                case FacilityState.NotUnlocked:
                    // Only locked facilities need the unlock level for their text.
                    int unlockLevel = ConstData.Instance.SalesInformation.Find(x => x.ObjectId == facilityId).UnlockLevel;
                    desc = L.Format("Harvest.Info.Facility.Locked", unlockLevel);
                    break;
            }
            this.BalloonFacility.SetTarget(facility, desc, string.Empty, true);
            this.BalloonFacility.SetFixedHorizontally(true);
            this.BalloonFacility.SetOffsetY(-0.2f);
        }

        public void OnReleaseFacility()
        {
            // Clearing the target hides the balloon.
            this.BalloonFacility.SetTarget(null, null, string.Empty, true);
        }

        public void OnPressDeco(GameObject deco)
        {
            // Names map to slots 0-3, and any other name falls back to 0.
            int index = 0;
            switch (deco.name)
            {
                case "DecoShop":
                    index = 0;
                    break;
                case "DecoGacha1":
                    index = 1;
                    break;
                case "DecoGacha2":
                    index = 2;
                    break;
                case "DecoGacha3":
                    index = 3;
                    break;
            }

            System.Text.StringBuilder desc = new System.Text.StringBuilder();
            // Slots 0-2 list each tier as a count with its rate less 100, one tier per line; slot
            // 3 shows the theme's first rate.
            if (index < 3)
            {
                int size = this.decoData[index].Count.Count;
                for (int i = 0; i < size; i++)
                {
                    desc.Append(L.Format("Harvest.Info.Deco.Detail", this.decoData[index].Count[i], this.decoData[index].EPRate[i] - 100));
                    if (i < size - 1)
                    {
                        desc.Append('\n');
                    }
                }
            }
            else
            {
                desc.Append(L.Format("Harvest.Info.Deco.Detail.Theme", this.decoData[index].EPRate[0] - 100));
            }

            this.BalloonBoostDeco.SetTarget(deco, desc.ToString(), string.Empty, true);
            this.BalloonBoostDeco.SetFixedHorizontally(true);
            this.BalloonBoostDeco.SetOffsetY(-0.25f);
        }

        public void OnReleaseDeco()
        {
            // Clearing the target hides the decoration balloon.
            this.BalloonBoostDeco.SetTarget(null, null, string.Empty, true);
        }
    }
}
