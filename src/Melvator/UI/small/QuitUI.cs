/*
 * Quit confirmation dialog: Ok quits the app, while Cancel or the back button restores camera
 * touch, shrinks and fades the panel over 0.2 s, then closes it through UIManager.
 */
using UnityEngine;
using System.Collections;
using Melvator.UnityUtils;
using Melvator.Util;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

namespace Melvator.UI.small {
	public class QuitUI : UIBase {
		bool isClose = false;
	
		public override bool canLayered {
			get { return false; }
		}
		
		public void Ok() {
			CommonHelper.Quit();
		}

		public void Cancel() {
			// The flag makes repeated Cancel or back presses during the fade start only one close
			// coroutine.
			if (!isClose) {
				isClose = true;
				StartCoroutine(OnCloseCoroutine());
			}
		}
	
		IEnumerator OnCloseCoroutine() {
			MainCamera.Instance.IsTouchable = true;
			
			GetComponent<TweenScale>().PlayForward();
			HOTween.To(gameObject.GetComponent<UIPanel>(), 0.2f, "alpha", 0.0f);
			
			yield return new WaitForSeconds(0.2f);

			UIManager.Instance.Close(this);
		}
		
		public override void OnBackBtn () {
			Cancel();
		}
	}
}
