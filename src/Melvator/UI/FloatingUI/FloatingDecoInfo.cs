using System.Collections.Generic;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Model;
using Melvator.Types;
using Melvator.UI.Large;
using UnityEngine;

namespace Melvator.UI.FloatingUI
{
    /// <summary>
    /// 장식을 눌렀을 때 위에 뜨는 이름과 등급. 랜드마크는 고른 모양의 이름을 보이고, 버튼으로 경험치 올리기 정보를 연다.
    /// </summary>
    public class FloatingDecoInfo : FloatingUIBase
    {
        public UILabel labelName;
        public List<GameObject> Stars;
        public GameObject BtnLandmark;
        /// <summary>
        /// 공장 생산 시간을 줄이는 장식(시간 단축 값이 있는 SRare, 랜드마크)이면 보이고, 줄일 공장 고르기를 연다.
        /// </summary>
        public GameObject BtnTimeReduce;

        private string objectId;
        private FacilityData data;

        public void Show(GameObject obj, string objectId, FacilityData data, bool isLandmark, int landmarkIndex)
        {
            this.objectId = objectId;
            this.data = data;
            BtnLandmark.SetActive(data.DecoType == DecoType.Landmark);
            BtnTimeReduce.SetActive(data.DecoType == DecoType.Landmark || (data.Rank == Deco_Rank.SRare && data.IntParams != null && data.IntParams.Count > 0));
            labelName.text = isLandmark && landmarkIndex > 0 ? L.Get(string.Format("Facility.{0}_{1}", data.Id, landmarkIndex)) : L.Facility(data.Id);

            // 등급 4 부터 별이 하나씩 늘어난다.
            int starCount = Mathf.Max(0, (int)data.Rank - 3);
            for (int i = 0; i < Stars.Count; i++)
                Stars[i].SetActive(i < starCount);

            base.Show(obj);
        }

        public void OnClickLandmark()
        {
            Hide();
            LandmarkInfoUI ui = UIManager.Instance.Open<LandmarkInfoUI>();
            if (ui != null)
            {
                ui.InitExp(objectId);
            }
        }

        /// <summary>
        /// 단축률은 장식의 첫 IntParams 에 랜드마크면 그 레벨의 Reduce 를 더한 것, 이미 건 공장이 있으면 그 공장을 보인다.
        /// </summary>
        public void OnClickTimeReduce()
        {
            Hide();
            FacilityModel deco = User.Instance.Facility[objectId];
            FacilityModel applied = null;
            if (!string.IsNullOrEmpty(deco.TimeReduceFacilityObjectId))
                User.Instance.Facility.TryGetValue(deco.TimeReduceFacilityObjectId, out applied);
            int percent = data.IntParams != null && data.IntParams.Count > 0 ? data.IntParams[0] : 0;
            LandmarkData landmark;
            if (User.Instance.TryGetLandmarkData(deco, out landmark))
                percent += landmark.Reduce;
            FacilityTimeReduceSelectUI ui = UIManager.Instance.Open<FacilityTimeReduceSelectUI>();
            if (ui != null)
                ui.Init(objectId, deco, applied, percent);
        }
    }
}
