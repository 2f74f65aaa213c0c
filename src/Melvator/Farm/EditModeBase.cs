using System.Collections.Generic;
using Melvator.Data;
using Melvator.Types;
using UnityEngine;

namespace Melvator.Farm
{
    /// <summary>
    /// 편집 모드(시설 배치, 바닥 깔기)의 공통 부분. 각 모드는 마킹 오브젝트에 쓸 재질을 따로 가지고,
    /// 떠 있는 시설을 내려놓고(LandFloating) 띄우기를 끝낸다(EndFloating).
    /// </summary>
    public abstract class EditModeBase
    {
        public Dictionary<FacilityType, Material> FacilityTypeMaterials { get; private set; }
        public Dictionary<DecoType, Material> DecoTypeMaterials { get; private set; }

        /// <summary>
        /// 바닥 모드에서만 다루는 시설: 잔디 장식.
        /// </summary>
        public static bool IsFloorType(FacilityData data)
        {
            return data != null && data.Type == FacilityType.Deco && data.DecoType == DecoType.Floor;
        }

        /// <summary>
        /// 마킹이 없어 바닥 모드에서 반투명으로 그리는 시설: 가축과 멜베이터.
        /// </summary>
        public static bool IsTranslucenceType(FacilityData data)
        {
            return data != null && (data.Type == FacilityType.Livestock || data.Type == FacilityType.Melvator);
        }

        /// <summary>
        /// 장애물 구역 마킹은 장애물 재질의 복사본을 쓰고, 나머지 시설은 마킹 재질에 모드의 색을 칠한 복사본을 쓴다.
        /// </summary>
        public void AllocMarkingMaterials(Material markingMaterial, Material obstacleMaterial)
        {
            DestroyMarkingMaterials();
            FacilityTypeMaterials = new Dictionary<FacilityType, Material>();
            DecoTypeMaterials = new Dictionary<DecoType, Material>();
            FacilityTypeMaterials.Add(FacilityType.ObstacleArea, new Material(obstacleMaterial));
            Material deco = new Material(markingMaterial);
            deco.color = MarkingColor;
            FacilityTypeMaterials.Add(FacilityType.Deco, deco);
        }

        public void DestroyMarkingMaterials()
        {
            if (FacilityTypeMaterials != null)
            {
                foreach (Material material in FacilityTypeMaterials.Values)
                {
                    Object.Destroy(material);
                }
            }
            if (DecoTypeMaterials != null)
            {
                foreach (Material material in DecoTypeMaterials.Values)
                {
                    Object.Destroy(material);
                }
            }
            FacilityTypeMaterials = null;
            DecoTypeMaterials = null;
        }

        protected abstract Color MarkingColor { get; }

        public abstract void LandFloating();

        public abstract void EndFloating();
    }
}
