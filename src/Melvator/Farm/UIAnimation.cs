/*
 * Plays a tap reaction on a farm building and then a full-screen reveal before opening its UI.
 * OnPress plays "Click" and marks the building as the latest one touched. OnClick starts the
 * reveal once half a second has passed since the press, or flags it so Update starts it at that
 * point. The reveal hides the main and UI cameras and waits for a tap, then triggers "click" on
 * every animator. When the Sphere_c01 animator reaches its Finish state, the animation is
 * destroyed, the cameras are restored and uiPrefab is opened.
 */
using UnityEngine;
using Melvator.Sound;
using Melvator.UI;
using Melvator.UI.Medium;
using Melvator.Util;
using Melvator.UnityUtils;
using Melvator.UI.Large;
using Melvator.Network;
using Melvator.Data;
using Melvator.Action;
using WebSocketSharp;
using Newtonsoft.Json;
using static ShopMelvator;
namespace Melvator.Farm
{
	public class UIAnimation : MonoBehaviour
	{
		public GameObject uiPrefab;
		public bool enableFriend = false;
		
		private GameObject AnimationObject;
		private Animator ani;
		private Animator[] gachaAnimators;
		private Animator gachaLastAnimator;
		/// <summary>
		/// Seconds the press animation runs before the reveal may start.
		/// </summary>
		private const float duration = 0.5f;
		private float aniStartTime = 0f;
		private bool isAniStarted = false;
		private bool IsOnClicked = false;
		private bool isGachaAnimStarted = false;
		private bool isGachaAnimWaiting = false;

		public void Start()
		{
			ani = GetComponent<Animator>();
		}
		
		public void Update()
		{
			if (isGachaAnimStarted)
			{
				// 가챠 연출
				if (!isGachaAnimWaiting)
				{
					if (Input.GetMouseButtonUp(0))
					{
						isGachaAnimWaiting = true;
						foreach (Animator anim in gachaAnimators)
						{
							anim.SetTrigger("click");
							if(anim.gameObject.name == "Sphere_c01")
							{
								gachaLastAnimator = anim;
							}
						}
					}
				}
				else
				{
					// Only Sphere_c01's animator decides when the reveal ends, once its layer 0 is
					// in the Finish state.
					if(gachaLastAnimator != null)
					{
						if (gachaLastAnimator.GetCurrentAnimatorStateInfo(0).IsName("Finish"))
						{
							isGachaAnimStarted = false;
							
							//destroy anim object
							Destroy(AnimationObject);
							AnimationObject = null;
							
							//show ui
							MainCamera.Instance.gameObject.SetActive(true);
							MainCamera.Instance.uiCamera.gameObject.SetActive(true);
							UIManager.Instance.Open(uiPrefab);
						}
					}
				}
			}
			else
			{
				if (ani == null || !isAniStarted) return;
				
				if (Time.time - aniStartTime >= duration)
				{
					isAniStarted = false;
					if (IsOnClicked)
					{
						StartAnimation();
					}
				}
			}
		}
		
		public void OnPress(bool state)
		{
			if (state && ani != null && !isAniStarted)
			{
				ani.Play("Click");
				aniStartTime = Time.time;
				isAniStarted = true;
				IsOnClicked = false;
				isGachaAnimStarted = false;
				// StartAnimation proceeds only for the object stored here, so pressing another
				// building in between cancels this one's reveal.
				Farm.Instance.LatestTouchedObject = gameObject;
			}
		}
		
		public void OnClick()
		{
			// While visiting another user, only objects with enableFriend set react.
			if(User.Instance.IsVisiting && !enableFriend)
			{
				return;
			}

			if (uiPrefab == null)
			{
				return;
			}

			// For example, a press at 10.0 and a click at 10.2 sets IsOnClicked; Update at 10.5
			// sees 0.5 s elapsed and starts the reveal.
			if (ani != null && Time.time - aniStartTime >= duration)
            {
				StartAnimation();
            }
            else
            {
				IsOnClicked = true;
			}
		}
		
		private void LoadGachaAnimation()
		{
			GameObject load = Assets.Load<GameObject>("gacha_animation/GachaAnim.prefab");
			if (load == null) return;
			
			AnimationObject = (GameObject)Instantiate(load);
			if (AnimationObject == null) return;
			AnimationObject.SetActive(false);
		}

		private void StartAnimation()
		{
			if (gameObject == Farm.Instance.LatestTouchedObject)
			{
				// Cleared so a deferred click cannot start the reveal a second time.
				Farm.Instance.LatestTouchedObject = null;

				LoadGachaAnimation();
				
				//old ui invisible
				MainCamera.Instance.uiCamera.gameObject.SetActive(false);
				MainCamera.Instance.gameObject.SetActive(false);
				AnimationObject.SetActive(true);
				
				gachaAnimators = AnimationObject.GetComponentsInChildren<Animator>();
				foreach (Animator anim in gachaAnimators)
				{
					anim.Play("c01");
				}
				
				isGachaAnimWaiting = false;
				isGachaAnimStarted = true;
			}
		}
	}
}
