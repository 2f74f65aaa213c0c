/*
 * Loads remote images into NGUI widgets. It puts a UITexture child over the object's UISprite and
 * sizes it to match, so the sprite stays as a placeholder until the download finishes. SetProfile
 * first resets the object, then downloads only http/https URLs through CacheHelper, using the mask
 * material. SetImageByMapping loads by key, without the mask, and can run a callback.
 */
using System;
using UnityEngine;
using Melvator.Model;
using Melvator.UI;
using Melvator.UI.Screen;
using Melvator.Util;

namespace Melvator.Util {
	public static class Profile {
		public static void SetProfile(MonoBehaviour coroutineHandler, GameObject profile, string url) {
			SetProfile(coroutineHandler, profile, url, string.Empty, true);
		}

		/// <summary>
		/// Any URL that is empty or not http/https leaves the object in its reset state, with the
		/// sprite shown and no texture.
		/// </summary>
		public static void SetProfile(MonoBehaviour coroutineHandler, GameObject profile, string url, string friendUid,  bool isProvideUserInfo) {
			Reset(profile);
			
			if (string.IsNullOrEmpty(url)) {
				return;
			}

			if (url.StartsWith("http:") || url.StartsWith("https:")) {
				Load(coroutineHandler, profile, url);

				return;
			}
		}	

		static void Load(MonoBehaviour coroutineHandler, GameObject profile, string url) {
			// Unity cannot start a coroutine on an inactive GameObject, so nothing is loaded in
			// that case.
			if (!coroutineHandler.gameObject.activeSelf) {
				return;
			}

			// Download
			coroutineHandler.StartCoroutine(CacheHelper.LoadTexture(url, delegate(Texture2D value) {
				UpdateTexture(profile, value, true);
			}));
		}

		/// <summary>
		/// The key is passed to CacheHelper.LoadTexture as the address. The callback runs only
		/// after the texture has been applied.
		/// </summary>
		public static void SetImageByMapping(MonoBehaviour coroutineHandler, GameObject obj, string key, EventDelegate callback = null) {
			if (string.IsNullOrEmpty(key) || !coroutineHandler.gameObject.activeSelf) {
				return;
			}

			// Download
			coroutineHandler.StartCoroutine(CacheHelper.LoadTexture(key, delegate(Texture2D value) {
				UpdateTexture(obj, value, false);

				if (callback != null) {
					callback.Execute();
				}
			}));
		}

		/// <summary>
		/// The object must have a UISprite. A null download is ignored. The child texture takes the
		/// sprite's size, pivot and depth plus one, so it draws above the sprite.
		/// </summary>
		static void UpdateTexture(GameObject obj, Texture2D texture2D, bool roundingShader) {
			if (texture2D == null) {
				return;
			}
			
			UISprite uiSprite = obj.GetComponent<UISprite>();
			int width = uiSprite.width;
			int height = uiSprite.height;
			int depth = uiSprite.depth;			
			UIWidget.Pivot pivot = uiSprite.pivot;
			
			UITexture profile = obj.GetComponentInChildren<UITexture>();
			if (profile == null) {
				profile = NGUITools.AddChild<UITexture>(obj);
			}
			
			if (roundingShader) {
				profile.material = StaticObjects.Instance.MaskMaterial;
				// With the mask, the texture is 2 px smaller in each dimension, so a 100x100
				// sprite gets a 98x98 texture.
				profile.width = width - 2;
				profile.height = height - 2;
			}
			
			if (profile.mainTexture != null) {
				// The previous texture is destroyed before the new one is assigned.
				UnityEngine.Object.DestroyImmediate(profile.mainTexture);
			}
			
			profile.mainTexture = texture2D;
			profile.keepAspectRatio = UIWidget.AspectRatioSource.Free;
			profile.MakePixelPerfect();
			// Width and height are set again after MakePixelPerfect, which would otherwise resize
			// the texture to its image's size.
			profile.width = roundingShader ? width - 2 : width;
			profile.height = roundingShader ? height - 2 : height;
			profile.autoResizeBoxCollider = true;
			profile.depth = depth + 1;
			profile.pivot = pivot;
			profile.enabled = true;
			
			// 보이는 벽 꾸미기에서 사진 수정 했을때 BoxCollider 사이즈가 변하지 않는 버그가 발생하여 추가한 코드
			BoxCollider box = obj.GetComponent<BoxCollider>();
			if (box != null) {
				box.size = new Vector3(profile.width, profile.height, 0);
			}
		}

		/// <summary>
		/// Shows the sprite, then disables the child texture and destroys its image, so a new
		/// download starts from the placeholder.
		/// </summary>
		static void Reset(GameObject obj) {
			UISprite sprite = obj.GetComponent<UISprite>();
			if (sprite != null) {
				sprite.enabled = true;
			}

			UITexture texture = obj.GetComponentInChildren<UITexture>();
			if (texture != null) {
				texture.enabled = false;

				if (texture.mainTexture != null) {
					UnityEngine.Object.DestroyImmediate(texture.mainTexture);
				}

				texture.mainTexture = null;
			}
		}
	}
}
