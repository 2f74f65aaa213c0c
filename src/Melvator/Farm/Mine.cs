using System.Collections.Generic;
using Melvator.UI.FloatingUI;
using UnityEngine;

namespace Melvator.Farm
{
    /// <summary>
    /// The mine building's animated part. The ore a mining action adds to the model is shown on
    /// the floating list only once the mining animation has played for MiningSeconds; a tap while
    /// mining cuts it short through BasicMine, which clears IsMining and shows the ore itself.
    /// </summary>
    public class Mine : MonoBehaviour
    {
        public List<Animator> Anim;
        public float MiningSeconds = 3f;

        public bool IsMining;
        /// <summary>
        /// True while the floating list shows the ore that was mined before.
        /// </summary>
        public bool IsShowOre;

        private BasicObj basicObj;
        private FloatingProductList listUI;
        private float miningTime;

        public void Init(ref BasicObj basicObj, ref FloatingProductList listUI)
        {
            this.basicObj = basicObj;
            this.listUI = listUI;
            IsShowOre = basicObj.Model.Producing.Count > 0;
        }

        private void Update()
        {
            if (!IsMining || basicObj == null)
            {
                miningTime = 0f;
                return;
            }

            miningTime += Time.deltaTime;
            if (miningTime < MiningSeconds)
            {
                return;
            }

            IsMining = false;
            foreach (Animator item in Anim)
            {
                item.Play("Wait");
            }
            listUI.Refresh(basicObj.Model.Producing);
            IsShowOre = basicObj.Model.Producing.Count > 0;
        }
    }
}
