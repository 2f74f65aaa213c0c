using System.Linq;
using Melvator.Data;
using Melvator.UI.Screen;
using UnityEngine;

namespace Melvator.Farm
{
    /// <summary>
    /// An unexpanded area of the farm. A tap on an obstacle inside it tells what the area asks for:
    /// the level it opens at, else the materials its expansion takes.
    /// </summary>
    public class AreaExtend : MonoBehaviour
    {
        public string AreaId;

        public void OnClickByObstacle()
        {
            FarmAreaUnlockData unlock;
            if (!ConstData.Instance.FarmAreaUnlock.TryGetValue(AreaId, out unlock))
            {
                return;
            }

            if ((int)User.Instance.Info.Level < unlock.UnlockLevel)
            {
                FloatingMessage.Create(L.Format("UnlockUseAtLevel", unlock.UnlockLevel), gameObject);
                return;
            }

            string materials = unlock.Materials == null ? string.Empty :
                string.Join(", ", unlock.Materials.Select(x => string.Format("{0} x{1}", L.Item(x.DataId), x.Count)).ToArray());
            FloatingMessage.Create(materials, gameObject);
        }
    }
}
