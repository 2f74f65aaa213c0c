using System.Collections.Generic;
using UnityEngine;

namespace Melvator.Farm
{
    /// <summary>
    /// The farm's unexpanded areas: one object to an area, by the area's id, found among its
    /// children (each carries an AreaExtend).
    /// </summary>
    public class AreaManager : MonoBehaviour
    {
        public Dictionary<string, GameObject> areaObject = new Dictionary<string, GameObject>();

        void Awake()
        {
            foreach (AreaExtend area in GetComponentsInChildren<AreaExtend>(true))
            {
                areaObject[area.AreaId] = area.gameObject;
            }
        }

        /// <summary>
        /// Shows every area again, as on a farm with nothing expanded, before another farm loads.
        /// </summary>
        public void Clear()
        {
            foreach (GameObject area in areaObject.Values)
            {
                if (area != null)
                {
                    area.SetActive(true);
                }
            }
        }
    }
}
