using System.Collections.Generic;
using Melvator.Data;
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

        private string objectId;

        public void Show(GameObject obj, string objectId, FacilityData data, bool isLandmark, int landmarkIndex)
        {
            this.objectId = objectId;
            BtnLandmark.SetActive(data.DecoType == DecoType.Landmark);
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
    }
}
