/*
 * Shows a creature's stats after a level-up and plays celebration effects until the player leaves.
 * Init finds the creature by object id in the user's data, then finds the static entry for its
 * data id and current level, and fills the labels and skill icon from them. It also starts the
 * fireworks, a looping staggered tween coroutine and a pollen effect. Close stops those effects
 * and then opens the creature info screen for the same object id, so the back button, OK and a
 * failed lookup all end there.
 */
using Melvator.Data;
using Melvator.Model;
using Melvator.Farm;
using Melvator.UI.Screen;
using Melvator.Util;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace Melvator.UI.Large
{
    /// <summary>
    /// 팝업 - 큘톤 레벨업 성공
    /// </summary>
    public class MelvatorLevelUpUI : UIBase
    {
        // ----------------------------------
        // public Prefab Field
        // ----------------------------------
        public UISprite IconMelvator = null;
        public UILabel LabelLevelNow = null;
        public UILabel LabelEnergyNow = null;
        public UILabel LabelSkillNameNow = null;
        public UILabel LabelSkillLevelNow = null;
        public Transform IconSkill = null;
        public UILabel LabelTime = null;
        public List<TweenPosition> Tweens = null;
        public GameObject[] FireWork = null;

        // ----------------------------------
        // private Field
        // ----------------------------------
        private PollenEffect pollenEffect = null;
        private string objectId = null;
        /// <summary>
        /// Kept as a name because StopCoroutine with a string only stops coroutines started through
        /// the string overload of StartCoroutine, so Init and Close must both use this field.
        /// </summary>
        private readonly string CoroutineFunction = "TweensCoroutine";


        public override void OnBackBtn()
        {
            Close();
        }

        public void Close()
        {
            if (pollenEffect != null)
            {
                pollenEffect.Close();
            }

            StopCoroutine(CoroutineFunction);
            UIManager.Instance.Close(this);

            // The info screen opens after this popup closes, returning the player to the
            // creature's details; if it fails to open, nothing further happens.
            MelvatorInfoUI ui = UIManager.Instance.Open<MelvatorInfoUI>();
            if (ui != null)
            {
                ui.Show(objectId);
            }
        }

        public void Init(string objectId)
        {
            this.objectId = objectId;
            if (User.Instance.Qltons.ContainsKey(objectId) == false)
            {
                Close();
                return;
            }

            this.objectId = objectId;

            MelvatorModel model = User.Instance.Qltons[objectId];
            QltonsData data = null;
            // Scans every static entry and keeps one only when both data id and level match; if
            // several match, the last one visited wins, and if none match, data stays null and the
            // popup closes.
            foreach (KeyValuePair<string, QltonsData> kvp in ConstData.Instance.Qltons)
            {
                if (kvp.Value.DataId != model.DataId)
                {
                    continue;
                }

                if (kvp.Value.Level == model.Level)
                {
                    data = kvp.Value;
                }
            }

            if (data == null)
            {
                Close();
                return;
            }

            UIHelper.SetFacilityIcon(IconMelvator, model.DataId, 1.4f);
            LabelLevelNow.text = data.Level.ToString();
            LabelEnergyNow.text = data.Energy.ToString();
            LabelSkillNameNow.text = L.Get("Melvator.Skill.Success");
            // Shows the first Power value as a percentage, or 0 when the list is null or empty;
            // e.g. Power [15, 20] gives "15%".
            LabelSkillLevelNow.text = string.Format("{0}%", data.Power != null && data.Power.Count > 0 ? data.Power[0] : 0);
            if (LabelTime != null)
            {
                LabelTime.text = Util.Timer.ToString(data.Time);
            }

            InitMelvatorTransform(IconSkill, data);

            if (FireWork != null)
            {
                for (int i = 0; i < FireWork.Length; i++)
                {
                    if(FireWork[i] == null)
                    {
                        continue;
                    }

                    EffectFirework firework = FireWork[i].GetComponent<EffectFirework>();
                    if (firework != null)
                    {
                        firework.Start();
                    }
                }
            }

            StartCoroutine(CoroutineFunction);
            pollenEffect = PollenEffect.Create(gameObject);
        }

        /// <summary>
        /// Activates only the child whose GameObject name equals the skill type's enum name and
        /// hides the rest; when no child matches, every icon is hidden.
        /// </summary>
        private void InitMelvatorTransform(Transform transform, QltonsData melvatorData)
        {
            if (transform == null)
            {
                return;
            }

            for (int i = 0; i < transform.childCount; i++)
            {
                GameObject go = transform.GetChild(i).gameObject;
                go.SetActive(go.name == melvatorData.Type.ToString());
            }
        }

        /// <summary>
        /// Replays each tween from its start, 0.083 s apart, then waits 1.5 s and repeats until
        /// Close stops it; with three tweens one cycle takes about 3 × 0.083 + 1.5 ≈ 1.75 s. A null
        /// or empty list ends the coroutine at once.
        /// </summary>
        private IEnumerator TweensCoroutine()
        {
            if (Tweens == null || Tweens.Count <= 0)
            {
                yield break;
            }

            while (true)
            {
                for (int i = 0; i < Tweens.Count; i++)
                {
                    Tweens[i].ResetToBeginning();
                    Tweens[i].PlayForward();
                    yield return new WaitForSeconds(0.083f);
                }
                yield return new WaitForSeconds(1.5f);
            }
        }

        public void OnOk() {
            Close();
        }
    }

}
