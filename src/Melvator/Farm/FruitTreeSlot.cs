using System.Collections.Generic;
using UnityEngine;

namespace Melvator.Farm
{
    /// <summary>
    /// 과일나무의 열매 모형들. 익은 열매 수만큼 앞에서부터 보인다.
    /// </summary>
    public class FruitTreeSlot : MonoBehaviour
    {
        public List<GameObject> Fruits = new List<GameObject>();
    }
}
