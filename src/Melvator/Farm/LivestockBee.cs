/*
 * Places a bee in its cage and shows its production state. Start adds the unit, caches the
 * optional "Normal" and "Complete" children, and calls SetInfo. SetInfo positions the bee from the
 * cage's livestock list. When visiting it works out the state once from timestamps; otherwise it
 * runs the producing coroutine. Each state override plays an animation and toggles the two
 * children, so "Complete" shows only once production is done.
 */
using Melvator.Farm.Unit;
using Melvator.Model;
using Melvator.Util;
using System;
using System.Collections;
using UnityEngine;

namespace Melvator.Farm
{
	public class LivestockBee : Livestock
	{
		GameObject normal;
		GameObject complete;

		void Start()
		{
			unit = gameObject.AddComponent<LivestockUnit>();
			if(null != unit) {
				unit.OwnerCage = GetCage();
			}
			unit.SetAnimator(GetComponentInChildren<Animator>());
			if (transform.Find("Normal") != null) {
				normal = transform.Find("Normal").gameObject;
			}
			if (transform.Find("Complete") != null) {
				complete = transform.Find("Complete").gameObject;
			}
			SetInfo();
		}

		public void SetInfo()
		{
			dragSemaphore = 0;
			isDragging = false;
			transform.position = GetPosition();
			if (User.Instance.IsVisiting) {
				StopAllCoroutines();
				Melvator.Data.ItemData item;
				// If nothing is producing, or the first producing item is missing from item data,
				// the bee stays Idle and no timer is computed.
				if (Model.Producing.Count==0 || ! Melvator.Data.ConstData.Instance.Item.TryGetValue(Model.Producing[0], out item)) {
					State = FacilityState.Idle;
					return;
				}

				long now = Timer.GetTimestamp();
				int elapsed = (int)(now - this.Model.ProducingAt);
				// Example: a ProductionTime of 600 with 450 seconds elapsed leaves 150, so the
				// state is InProgress; at 0 or below it is Complete.
				remainTime = item.ProductionTime - elapsed;
				State = remainTime > 0 ? FacilityState.InProgress : FacilityState.Complete;
			} else {
				StartCoroutine(CoroutineProducing);
			}
		}

		protected override IEnumerator Idle()
		{
			unit.PlayAni(StateType.Hungry.ToString());
			if (null != normal) normal.SetActive(true);
			if (null != complete) complete.SetActive(false);
			yield return null;
		}

		protected override IEnumerator InProgress()
		{
			unit.PlayAni(StateType.Idle1.ToString());
			if (null != normal) normal.SetActive(true);
			if (null != complete) complete.SetActive(false);
			yield return null;
		}

		protected override IEnumerator Complete()
		{
			unit.PlayAni(StateType.Hungry.ToString());
			if (null != normal) normal.SetActive(false);
			if (null != complete) complete.SetActive(true);
			yield return null;
		}

		protected override Vector3 GetPosition()
		{
			if (String.IsNullOrEmpty(Model.Cage)) {
				return new Vector3(0f, -3f, 0f);
			}
			if (!Farm.Instance.Terrain.Facilities.ContainsKey(Model.Cage)) {
				return new Vector3(0f, -3f, 0f);
			}
			Facility cage = Farm.Instance.Terrain.Facilities[Model.Cage];
			int index = cage.Model.Livestocks.IndexOf(ObjectId);
			if (index == -1) {
				return new Vector3(0f, -3f, 0f);
			}
			// The slot is chosen by the bee's index in the cage list: index 0 is the cage centre
			// and index 3 is offset by (1, 0, -1). An index past the five slots, or a missing
			// cage, falls back to (0, -3, 0).
			Vector3[] position = { new Vector3(0f, 0f, 0f), new Vector3(-1f, 0f, -1f), new Vector3(-1f, 0f, 1f), new Vector3(1f, 0f, -1f), new Vector3(1f, 0f, 1f) };
			return (position.Length > index) ? cage.transform.position + position[index] : new Vector3(0f, -3f, 0f);
		}
	}
}
