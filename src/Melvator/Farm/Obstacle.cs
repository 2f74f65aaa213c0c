/*
 * Handles a player's tap on a farm obstacle and the obstacle's removal. A tap plays a touch
 * effect, then either forwards the click to area expansion when the obstacle sits on an unexpanded
 * area, or opens the floating menu with the obstacle's single removal item. Dragging that item
 * over the menu either removes the obstacle at once or first opens the purchase UI when the item
 * is not in stock. Both paths end in RemoveAsync, which runs an ObstacleDestroyAction through
 * ActionHelper. Its success callback clears the tile, spawns a destroy effect carrying the earned
 * experience and hides the obstacle; its failure callback shows a floating message with the
 * result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Melvator.UI.FloatingUI;
using Melvator.UI.small;
using Melvator.UI;
using Melvator.GameAction.Obstacle;
using Melvator.Action;
using Melvator.Response;
using Melvator.UI.Screen;
using Melvator.Effect;
using Melvator.Tutorial;
using Melvator.Model;

using UnityEngine;
using Melvator.Types;

namespace Melvator.Farm
{
	public class Obstacle : Facility
	{
		/// <summary>
		/// The touch effect currently playing; while it is alive TouchEffect spawns nothing, and
		/// once Destroy has removed it Unity's null comparison lets a new one be created.
		/// </summary>
		private GameObject effect;

		private void OnClick()
		{
            // Taps are ignored in edit mode and whenever the tutorial does not allow interacting
            // with this obstacle.
            if (Farm.Instance.EditModeMgr.IsOnEditMode() || false == Tutorial.Tutorial.Instance.IsEnable(this))
            {
                return;
            }

			if (true == User.Instance.IsVisiting)
			{
				return;
			}

			// StrParams[0] is the item that removal spends, so an obstacle without it offers no
			// menu.
			if (0 >= this.Data.StrParams.Count)
			{
				return;
			}

			// A positive DeletedAt means the model is already deleted, so the tap is dropped
			// before any effect plays.
			if (0 < this.Model.DeletedAt)
			{
				return;
			}
			
			// The touch effect plays before the area and IsLandable checks, so even a tap that
			// opens no menu gives feedback.
			TouchEffect();

			string areaId = string.Empty;
			// A tap on an obstacle lying on an unexpanded area goes to that area's expansion
			// object instead of the removal menu.
			if (true == User.Instance.IsOnUnexpandedArea(this.Col, this.Row, this.ColSize, this.RowSize, out areaId))
			{
				TryOnClickArea(areaId);

				return;
			}

			if(false == User.Instance.IsLandable(this.Col, this.Row, this.ColSize, this.RowSize, this.ObjectId, this.Data))
				return;

			List<string> itemIds = new List<string>();
			itemIds.Add(this.Data.StrParams[0]);

			var menu = FloatingUI.Instance.menu;
			// OnMenuDragOver acts only while menu.IsTarget(ObjectId) holds for this obstacle.
			menu.Show(this, this.ObjectId, itemIds);
			this.PlaySoundByClick();
		}

		/// <summary>
		/// Passes the click to the AreaExtend for areaId; a missing manager, dictionary, entry,
		/// object or component ends it silently.
		/// </summary>
		private void TryOnClickArea(string areaId)
		{
			AreaManager areaManager = Farm.Instance.AreaManager;
			if (null == areaManager)
			{
				return;
			}

			if (null == areaManager.areaObject)
			{
				return;
			}

			if (false == areaManager.areaObject.ContainsKey(areaId))
			{
				return;
			}

			GameObject objAreaExtend = areaManager.areaObject[areaId];
			if (null == objAreaExtend)
			{
				return;
			}

			AreaExtend areaExtend = objAreaExtend.GetComponent<AreaExtend>();
			if (null == areaExtend)
			{
				return;
			}

			areaExtend.OnClickByObstacle();
		}

		private void OnMenuDragOver(string itemId)
		{
			var menu = FloatingUI.Instance.menu;
			if (false == menu.IsTarget(this.ObjectId))
			{
				return;
			}

			if (0 >= this.Data.StrParams.Count)
			{
				return;
			}

			string obstacleItemId = this.Data.StrParams[0];
			if (obstacleItemId != itemId)
			{
				return;
			}

			// When fewer than one of the item is available, the purchase UI opens with Remove
			// handed to it through SetInfo; otherwise removal starts at once.
			if (false == User.Instance.CheckSpendItem(obstacleItemId, 1))
			{
				BuyResourceUI resourceUI = UIManager.Instance.Open<BuyResourceUI>();
				if (null != resourceUI)
				{
					resourceUI.SetInfo(null, Remove);
					resourceUI.Show(obstacleItemId, 1, "Obstacle.Remove");
				}
			}
			else
			{
				Remove(null);
			}
		}

		/// <summary>
		/// Matches the callback shape passed to SetInfo; removal itself needs only this obstacle's
		/// own fields.
		/// </summary>
		private void Remove(string itemId)
		{
			StartCoroutine(RemoveAsync());
		}

		private IEnumerator RemoveAsync()
		{
			// Only the part of ObjectId before the first ':' is sent, so an id of the form "A:B"
			// becomes "A".
			string dataIdWithIdx = ObjectId.Split(':')[0];

			var action = new ObstacleDestroyAction(User.Instance.Context, dataIdWithIdx, Col, Row);
			action.GameObject = gameObject;
			var helper = new ActionHelper<ResponseBase>(action);
			yield return helper.StartCoroutine((response) =>
			{
				FloatingUI.Instance.HideAll();

				string prefabPath;
				// Bush, tree and marsh obstacles have one destroy prefab per visual variant,
				// chosen by the number after '_' in the GameObject name; other obstacles use one
				// prefab per DataId.
				if (DataId.Equals(Define.ObstacleBushId) ||
					DataId.Equals(Define.ObstacleTreeId) ||
					DataId.Equals(Define.ObstacleMarshId))
				{
					int idx = 0;
					string objName = gameObject.name;
					// For a name such as "obj_2" the split gives "2", so idx is 2 and the path
					// ends in "_2_destroy.prefab"; a name without '_' or with a non-numeric part
					// leaves idx at 0.
					if (objName.Contains("_"))
					{
						string[] values = objName.Trim().Split('_');
						int.TryParse(values[1], out idx);
					}

					prefabPath = string.Format("facility/{0}_{1}_destroy.prefab", this.DataId, idx);
				}
				else
				{
					prefabPath = string.Format("facility/{0}_destroy.prefab", this.DataId);
				}

				Farm.Instance.Terrain.RemoveFacility(this.ObjectId, this.Col, this.Row);
				
				if (null != prefabPath)
				{
					GameObject prefab = Assets.Load<GameObject>(prefabPath);

					if (null != prefab)
					{
						GameObject effect = Instantiate(prefab, transform.position, transform.rotation) as GameObject;

						// The destroy prefab must carry a DelayedDestroy component, which receives
						// the experience and level earned by the removal.
						DelayedDestroy delay = effect.GetComponent<DelayedDestroy>();
						delay.SetExp(response.EarnedExp, response.EarnedLevel);
					}
				}

				// The obstacle is deactivated, not destroyed.
				gameObject.SetActive(false);
				return true;
			},
			(response) =>
			{
				FloatingUI.Instance.HideAll();
				// On failure the menu closes and the response result floats over the obstacle,
				// which stays in place.
				FloatingMessage.Create(helper.Response.Result, this.gameObject);
				return false;
			});
		}

        private void TouchEffect()
        {
            // Only facilities of type Obstacle get a touch effect.
            if(this.Data.Type != FacilityType.Obstacle)
            {
                return;
            }

			float effetDestroyTime = 0.0f;
			Vector3 pos = Vector3.zero;
            if (null == effect)
            {
				GameObject prefab = null;
                // Bush and tree use an indexed particle prefab picked the same way as the destroy
                // prefab; each type has its own local offset.
                if (DataId.Equals(Define.ObstacleBushId) ||
                    DataId.Equals(Define.ObstacleTreeId))
                {
                    string objName = gameObject.name;
                    int idx = 0;
                    if (objName.Contains("_"))
                    {
                        string[] values = objName.Trim().Split('_');
                        int.TryParse(values[1], out idx);
                    }

					prefab = Assets.Load<GameObject>(string.Format("Effect/tree_touch_effect_{0}_{1}.prefab", this.DataId, idx));
                    if (null == prefab)
                    {
                        return;
                    }

                    // The prefab must have an EllipsoidParticleEmitter; its minEnergy sets how
                    // long the effect lives.
                    EllipsoidParticleEmitter shape = prefab.GetComponent<EllipsoidParticleEmitter>();
                    effetDestroyTime = shape.minEnergy;
                    if (DataId.Equals(Define.ObstacleBushId))
                    {
						pos = new Vector3(-0.73f, 1.8f, -0.789f);
					}
                    else if (DataId.Equals(Define.ObstacleTreeId))
                    {
						pos = new Vector3(-0.73f, 3.3f, -0.789f);
					}
				}
				else if (DataId.Equals(Define.ObstacleMarshId))
				{
					// Marsh obstacles share one water prefab that lives as long as its longest
					// animation clip, or 0 when it has no WaterEffect.
					prefab = Assets.Load<GameObject>("Effect/water_touch.prefab");

					if (null == prefab)
					{
						return;
					}

					WaterEffect water = prefab.GetComponent<WaterEffect>();
					if (null != water)
					{
						effetDestroyTime = water.GetAnimationLongestLength();
					}

					pos = new Vector3(-1.325f, 0.59f, -1.388f);
				}
                else
                {
                    // Other obstacle ids get no touch effect.
                    return;
                }

				if (null == prefab)
				{
					return;
				}

				GameObject effect = Instantiate(prefab) as GameObject;
				if (null == effect)
				{
					return;
				}

				// Parenting before setting localPosition makes the offset relative to the
				// obstacle.
				effect.transform.SetParent(this.transform);
				effect.transform.localPosition = pos;

				this.effect = effect;

				// A lifetime of 0 removes the effect at the end of the current frame.
				Destroy(this.effect, effetDestroyTime);
            }
        }
	}
}
