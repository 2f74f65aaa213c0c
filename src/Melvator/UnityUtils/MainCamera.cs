/*
 * Drives the main farm camera. It pans on one-finger drags with eased inertia, zooms and pans
 * together on two-finger pinches, and glides to targets on double taps or MoveTo/MoveBy calls. It
 * keeps the view inside fixed map limits. Each Update handles the Escape/back key first, then
 * TouchAction proposes a position, and inertia, zoom spring-back and any running glide are added.
 * The result is clamped against the view corners cached by CalcBounds and written back. Positions
 * are handled in a frame rotated by the camera's yaw, so the limits act as plain x and z edges.
 */
using Melvator.Farm;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.FloatingUI;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Melvator.Social;
using Melvator.Tutorial;
using Melvator.Util;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Melvator.UI.Medium;

namespace Melvator.UnityUtils {

	public class MainCamera : MonoBehaviour {
		/// <summary>
		/// Margin by which a pinch may push orthographicSize past either limit; Update eases it
		/// back once no finger is down.
		/// </summary>
		private readonly float zoomSmooth = 0.2f;
		private readonly float zoomMinOrthographicSize = 1.95f;
		/// <summary>
		/// Largest size the camera rests at; pinches may exceed it by zoomSmooth before the
		/// no-touch spring-back pulls it in.
		/// </summary>
		public float zoomMaxOrthographicSize;

		private const float DefaultZoomValue = 3.7f;

		private static MainCamera instance = null;
		
		/// <summary>
		/// World offset of the pinch midpoint from screen centre as of the previous two-finger
		/// frame.
		/// </summary>
		private Vector3 PrevTouchDir = new Vector3(0f, 0f, 0f);

		// ui camera
		public Camera uiCamera;

		/// <summary>
		/// Set by Hold and cleared by Release; while set, one-finger drags don't pan.
		/// </summary>
		private bool _hold = false;

		public bool IsTouchable = false;
		public bool IsGather = false;

		private bool uiTouched = false;
		private bool touchMoved = false;
		private bool zooming = false;
		/// <summary>
		/// Screen pixel position of the last single touch, used for drag deltas and as the earlier
		/// tap point of a double tap.
		/// </summary>
		private Vector3 touchPrevPosition = Vector3.zero;

		// map bounds by z position
		private const float top = -192f;
		private const float left = -36f;
		private const float right = 36f;
		private const float bottom = -262f;

		/// <summary>
		/// Rotated camera position when CalcBounds last ran; Update shifts the cached corners by
		/// how far nextPos has moved from it.
		/// </summary>
		private Vector3 calcPosition;
		private Vector3 topLeft;
		private Vector3 bottomRight;
		private float halfWidth;
		private float halfHeight;

		// scroll
		private const float scrollDuration = 1f;
		private Vector3 scrollDirection;
		/// <summary>
		/// Drag step in world units at release; Update decays it to zero over scrollDuration.
		/// </summary>
		private float scrollVelocity;
		private float touchMovedTime;
		private float touchEndedTime;

		// double click/touch
		private const float doubleClickDistance = 40f;
		private const float doubleClickTime = 0.2f;

		// moving
		private bool moving = false;
		public float movingzoomSensitive = 0.1f;
		/// <summary>
		/// Target size of the current glide; each gliding frame closes movingzoomSensitive of the
		/// gap.
		/// </summary>
		private float movingZoom;
		private float moveBeginTime;
		private Vector3 moveBegin, moveEnd;
		/// <summary>
		/// Set by MoveBy; a double-tap glide reuses whatever value the last MoveBy left.
		/// </summary>
		private float moveDuration = 1f;

		// hide UI
		private bool isUIHidden = false;
		private readonly float uiHiddenInterval = 15f;
		private bool isTouching = false;

		/// <summary>
		/// Time the idle countdown last restarted; after uiHiddenInterval seconds without a restart
		/// CheckHideUI hides the farm UI.
		/// </summary>
		public float UIHiddenStartTime = 0.0f;

		private float initZoom = 0.0f;

		// viewport area in which no auto move is needed
		private const float viewport_min_x = 0.4f;
		private const float viewport_min_y = 0.4f;
		private const float viewport_max_x = 0.6f;
		private const float viewport_max_y = 0.6f;

		/// <summary>
		/// Looks up the component on Camera.main on first access; if it is missing it logs and
		/// returns null.
		/// </summary>
		public static MainCamera Instance {
			get {
				if (null == instance) {
					instance = Camera.main.GetComponent<MainCamera>();
					if (null == instance) {
						DebugGUI.Log("<MainCamera> not found");
					}
				}
				return instance;
			}
		}

		/// <summary>
		/// Initial size over current size, so larger means zoomed in: starting at 3.7 and zoomed to
		/// 1.85 gives 2. A perspective camera uses its height instead.
		/// </summary>
		public float ZoomRatio {
			get {
				if (GetComponent<Camera>().orthographic) {
					return initZoom / GetComponent<Camera>().orthographicSize;
				}
				else {
					return initZoom / transform.position.y;
				}
			}
		}

		/// <summary>
		/// Runs only while Tutorial.IsEnable(this) is true. TouchAction shows the UI again on the
		/// next touch.
		/// </summary>
		public void CheckHideUI() {
			if (!Tutorial.Tutorial.Instance.IsEnable(this)) {
				return;
			}

			// Stop timer if any UI is open or user is touching
			if (isTouching ||
				isUIHidden ||
				UIManager.Instance.GetOpenUICount() > 0) {

				UIHiddenStartTime = Time.time;
				return;
			}

			// Hide Farm UI after a certain period
			if (Time.time - UIHiddenStartTime >= uiHiddenInterval) {
				isUIHidden = true;
				FarmUI.Instance.Activation(false);
			}
		}

		private void Awake() {
			IsTouchable = false;

			// find ui camera
			UIRoot uiRoot = StaticObjects.UIRoot;
			if (null != uiRoot) {
				uiCamera = uiRoot.gameObject.GetComponentInChildren<Camera>();
			}

			// Baseline for ZoomRatio. CalcBounds must run here because Update clamps against its
			// cached corners from the first frame.
			initZoom = Camera.main.orthographicSize;

			CalcBounds();
		}

		private void Update() {
			if (ScreenshotManager.Instance.IsDoing) {
				return;
			}

			if (Input.GetKeyDown(KeyCode.Escape) && Farm.Farm.Instance != null && Farm.Farm.Instance.IsFarmInitiated && !Farm.Farm.Instance.IsFirstLoad) {
				if (StaticObjects.Instance.WebviewObject != null) {
					StaticObjects.Instance.DestroyWebView();
				}
				// Hide all UI and close Quit window if click Back button on Android/AS on FarmUI Tutorial.
				else if (Tutorial.Tutorial.Instance.IsEnable(this) && UIManager.Instance.indicator != null && !UIManager.Instance.indicator.gameObject.activeSelf) {
					FloatingUI.Instance.HideAll();

					if (FarmUI.Instance.bottom.IsActive) {
						FarmUI.Instance.bottom.SlideDown();
					}
					else if (Farm.Farm.Instance.EditModeMgr != null && Farm.Farm.Instance.EditModeMgr.IsOnEditMode()) {
						FarmUI.Instance.OnToggleEditMode();
					}
					else if (UIManager.Instance.GetOpenUICount() == 0) {
						if (User.Instance.IsVisiting) {
							FarmUI.Instance.OnClickHome();
						}
						else if (SDKTypeUtil.GetSdkType() == SDKType.GLOBAL &&
							!SocialPlugin.GetInstance(SocialType.GOOGLE).IsLoggedIn() &&
							!SocialPlugin.GetInstance(SocialType.FACEBOOK).IsLoggedIn()) {
							WarningPlatformLinkUI ui = UIManager.Instance.Open<WarningPlatformLinkUI>();
							if (ui != null) {
								ui.Init(L.Get("GuestWarning.Title", true), L.Get("GuestWarning.Text.2", true), true);
							}
						}
						else {
							UIManager.Instance.Open<QuitUI>();
						}
					}
					else {
						UIManager.Instance.OnBackBtn();
					}

					// Consuming the back key skips camera movement for this frame; closing a web
					// view does not.
					return;
				}
			}

			Camera mainCamera = Camera.main;
			// Rotating by the yaw lets the bounds below compare plain x and z; the last line
			// rotates back by the negative angle.
			Vector3 nextPos = RotationalTransform(transform.position, transform.eulerAngles.y * Mathf.Deg2Rad);
			Vector3 outPos = nextPos;

			// TouchAction
			if (!TouchAction(mainCamera, nextPos, out outPos)) {
				return;
			}

			nextPos = outPos;

			// scroll
			if (scrollVelocity != 0f && !Input.GetMouseButton(0)) {
				// Ease-out cubic: with u = elapsed/duration, tau = (u-1)^3 + 1. At u = 0.5 tau is
				// 0.875; past the duration tau exceeds 1 and Lerp clamps the speed to zero.
				float tau = Time.time - touchEndedTime;
				tau /= scrollDuration;
				--tau;
				tau = tau * tau * tau + 1f;
    			float scrollVelocity_ = Mathf.Lerp(scrollVelocity, 0f, tau);
				// Moves opposite the drag direction, as a drag subtracts its delta, at half the
				// remaining speed.
				Vector3 scrollDelta = -scrollDirection.normalized * (scrollVelocity_ * 0.5f);
				nextPos += scrollDelta;

				if (tau >= 1f) {
					scrollVelocity = 0f;
				}
			}

			// Each frame without touches closes 10% of the gap to a crossed limit, e.g. size 1.75
			// against minimum 1.95 becomes 1.77; corners are refreshed after each change.
			if (Input.touchCount == 0) {
				zooming = false;
				if (mainCamera.orthographicSize < zoomMinOrthographicSize) {
					mainCamera.orthographicSize += 0.1f * (zoomMinOrthographicSize - mainCamera.orthographicSize);
					CalcBounds();
				}
				if (mainCamera.orthographicSize > zoomMaxOrthographicSize) {
					mainCamera.orthographicSize += 0.1f * (zoomMaxOrthographicSize - mainCamera.orthographicSize);
					CalcBounds();
				}
			}

			// moving
			if (moving) {
				// Same curve as scrolling, from moveBegin to moveEnd; a glide overrides drag and
				// scroll output for the frame.
				float tau = Time.time - moveBeginTime;
				tau /= moveDuration;
				--tau;
				tau = tau * tau * tau + 1f;
				nextPos = Vector3.Lerp(moveBegin, moveEnd, tau);
				mainCamera.orthographicSize += movingzoomSensitive * (movingZoom - mainCamera.orthographicSize);
				CalcBounds();
				if (tau >= 1f) {
					moving = false;
				}
			}

			// Shifting the cached corners by the movement since calcPosition gives the view's
			// edges at nextPos without recasting rays.
			Vector3 newTopLeft = topLeft + (nextPos - calcPosition);
			Vector3 newBottomRight = bottomRight + (nextPos - calcPosition);

			// check bounds
			if (top < newTopLeft.z) {
				// Puts the crossed edge exactly on the limit: with halfHeight 5, passing top -192
				// sets z to -197. If the view exceeds the map on an axis, the later check of that
				// axis wins.
				nextPos.z = top - halfHeight;
			}
			if (left > newTopLeft.x) {
				nextPos.x = left + halfWidth;
			}
			if (right < newBottomRight.x) {
				nextPos.x = right - halfWidth;
			}
			if (bottom > newBottomRight.z) {
				nextPos.z = bottom + halfHeight;
			}

			transform.position = RotationalTransform(nextPos, -transform.eulerAngles.y * Mathf.Deg2Rad);
		}

		/// <summary>
		/// True once the first frame of a pinch has seeded PrevTouchDir; reset whenever the touch
		/// count isn't two.
		/// </summary>
		private bool bIsStartTouch = false;
		/// <summary>
		/// Set when one of two fingers lifts; the next single-finger move then uses a zero delta
		/// instead of jumping from the stale touchPrevPosition.
		/// </summary>
		private bool IsTouchIndexSwapping = false;

		/// <summary>
		/// Writes this frame's proposed rotated-frame position to nextPos. Returns true with the
		/// position unchanged when not touchable or without one- or two-finger input. Returns false
		/// only for a single touch that began on game UI.
		/// </summary>
		private bool TouchAction(Camera camera, Vector3 pos, out Vector3 nextPos) {
			nextPos = pos;

			if (!IsTouchable) { return true; }

			// Check for hiding UI after user didn't interact with it
			CheckHideUI();

			if (Input.touchCount == 1) {
				if (Input.touches[0].phase == TouchPhase.Began) {
					// Show UI ASAP
					if (isUIHidden) {
						isUIHidden = false;
						FarmUI.Instance.Activation(true);
					}

					isTouching = true;
					UIHiddenStartTime = Time.time;

					if (null != UICamera.selectedObject &&
						UICamera.selectedObject.layer == Define.GameUILayer &&
						!UICamera.selectedObject.name.Equals("UI Root")) {

						uiTouched = true;
					}
					else {
						uiTouched = false;
						scrollVelocity = 0f;
						moving = false;
						touchMoved = false;

						// Double tap: a touch within 0.2 s of the last release and 40 pixels of
						// the last touch glides the earlier tap point to screen centre at
						// DefaultZoomValue, unless IsGather is set.
						if (!moving && !IsGather && !touchMoved &&
							doubleClickTime > Time.time - touchEndedTime &&
							doubleClickDistance > Vector2.Distance(Input.touches[0].position, touchPrevPosition)) {

							moving = true;
							moveBeginTime = Time.time;
							movingZoom = DefaultZoomValue;
							// Both points lie on the ground plane y = 0; their rotated difference
							// is how far the centre must travel.
							Vector3 worldPointUpLeft = ScreenToWorldPoint(new Vector2(Screen.width * 0.5f, Screen.height * 0.5f));
							Vector3 worldPointCurrent = ScreenToWorldPoint(touchPrevPosition);
							Vector3 deltaWorldPoint = worldPointUpLeft - worldPointCurrent;
							deltaWorldPoint = RotationalTransform(deltaWorldPoint, transform.eulerAngles.y * Mathf.Deg2Rad);
							moveBegin = pos;
							moveEnd = pos - deltaWorldPoint;
						}

						touchPrevPosition = Input.touches[0].position;
					}
				}
				else if (!_hold && Input.touches[0].phase == TouchPhase.Moved) {
					if (!uiTouched) {
						// Moving by the negative ground delta makes the ground point under the
						// finger follow it.
						Vector3 worldPosition = ScreenToWorldPoint(Input.touches[0].position);
						Vector3 worldPrevPosition;


						if (!IsTouchIndexSwapping) {
							worldPrevPosition = ScreenToWorldPoint(touchPrevPosition);
						}
						else {
							worldPrevPosition = ScreenToWorldPoint(Input.touches[0].position);
							IsTouchIndexSwapping = false;
						}

						Vector3 deltaWorldPoint = worldPosition - worldPrevPosition;

						deltaWorldPoint = RotationalTransform(deltaWorldPoint, transform.eulerAngles.y * Mathf.Deg2Rad);

						// Steps of 7 world units or more are ignored, but touchPrevPosition still
						// updates so the next frame measures from here.
						if (deltaWorldPoint.magnitude < 7) {
							touchMoved = true;
							pos -= deltaWorldPoint;
							touchMovedTime = Time.time;
							scrollDirection = deltaWorldPoint.normalized;
							scrollVelocity = deltaWorldPoint.magnitude;
						}
						touchPrevPosition = Input.touches[0].position;
					}
				}
				else if (Input.touches[0].phase == TouchPhase.Ended || Input.touches[0].phase == TouchPhase.Canceled) {
					isTouching = false;

					uiTouched = false;
					IsTouchIndexSwapping = false;
					touchMoved = false;
					touchEndedTime = Time.time;
					// A release that ends a pinch gets no inertia.
					if (zooming) {
						scrollVelocity = 0f;
					}
				}

				// uiTouched is cleared on release first, so the release frame itself is not
				// blocked.
				if (uiTouched) {
					scrollVelocity = 0f;

					return false;
				}
			}
			else if (Input.touchCount == 2 && UIManager.Instance.GetOpenUICount() <= 0) {
				moving = false;
				Vector2 screenSize = new Vector2(camera.pixelWidth, camera.pixelHeight);

				Touch touch0 = Input.touches[0];
				Touch touch1 = Input.touches[1];
				// deltaZoom is previous spread minus current: spreading from 300 to 340 pixels
				// gives -40, shrinking the size by 1.2, which zooms in.
				Vector2 touch0Prev = touch0.position - touch0.deltaPosition;
				Vector2 touch1Prev = touch1.position - touch1.deltaPosition;
				float deltaDist = (touch0Prev - touch1Prev).magnitude;
				float currDist = (touch0.position - touch1.position).magnitude;
				float deltaZoom = deltaDist - currDist;

				//Get BGY Vector
				if (!bIsStartTouch) {
					// The finger sum minus screen size is twice the midpoint's pixel offset;
					// scaling by orthographicSize over height turns it into a world offset.
					// ConvertYToZX folds its vertical part onto the ground axes.
					PrevTouchDir = (Vector3)transform.TransformDirection((touch0Prev + touch1Prev - screenSize) * camera.orthographicSize / screenSize.y);
					ConvertYToZX(PrevTouchDir.y, ref PrevTouchDir);
					PrevTouchDir = RotationalTransform(PrevTouchDir, transform.eulerAngles.y * Mathf.Deg2Rad);
					bIsStartTouch = true;
				}
				// Adding the offset at the old size and subtracting it at the new size keeps the
				// world point under the finger midpoint in place while zooming.
				pos += PrevTouchDir;

				camera.orthographicSize += deltaZoom * 0.03f;
				camera.orthographicSize = Mathf.Clamp(camera.orthographicSize, zoomMinOrthographicSize - zoomSmooth, zoomMaxOrthographicSize + zoomSmooth);

				//Get BGY Vector
				Vector3 delta = (Vector3)transform.TransformDirection((touch0.position + touch1.position - screenSize) * camera.orthographicSize / screenSize.y);
				ConvertYToZX(delta.y, ref delta);
				delta = RotationalTransform(delta, transform.eulerAngles.y * Mathf.Deg2Rad);
				PrevTouchDir = delta;
				pos -= delta;
				pos.y = transform.position.y;

				zooming = true;

				// Exactly one finger lifting means the other continues as a single touch.
				if ((Input.touches[0].phase == TouchPhase.Ended && Input.touches[1].phase != TouchPhase.Ended) ||
					(Input.touches[1].phase == TouchPhase.Ended && Input.touches[0].phase != TouchPhase.Ended)) {
					IsTouchIndexSwapping = true;
				}
				else {
					IsTouchIndexSwapping = false;
				}

				// Zoom changed, so the corners must be refreshed before Update clamps.
				CalcBounds();
			}

			if (Input.touchCount != 2) {
				bIsStartTouch = false;
			}

			nextPos = pos;

			return true;
		}

		/// <summary>
		/// Adds 1.15 times the given value to both x and z.
		/// </summary>
		public void ConvertYToZX(float ypossrc, ref Vector3 posdest) {
			float fOffset = 1.15f;
			posdest.x += fOffset * ypossrc;
			posdest.z += fOffset * ypossrc;
		}

		// 카메라 동작을 멈춘다.
		public void PauseCamera() {
			// Acts on the singleton rather than this object: turns off both UI cameras' event
			// handling, the audio listener and touch input.
			if (Instance.uiCamera != null && Instance.uiCamera.GetComponent<UICamera>() != null) {
				Instance.uiCamera.GetComponent<UICamera>().enabled = false;
			}

			if (Instance.GetComponent<UICamera>() != null) {
				Instance.GetComponent<UICamera>().enabled = false;
			}

			if (Instance.GetComponent<AudioListener>() != null) {
				Instance.GetComponent<AudioListener>().enabled = false;
			}

			IsTouchable = false;
		}

		// 카메라 동작을 켠다.
		public void ResumeCamera() {
			if (Instance.uiCamera != null && Instance.uiCamera.GetComponent<UICamera>() != null) {
				Instance.uiCamera.GetComponent<UICamera>().enabled = true;
			}

			if (Instance.GetComponent<UICamera>() != null) {
				Instance.GetComponent<UICamera>().enabled = true;
			}

			if (Instance.GetComponent<AudioListener>() != null) {
				Instance.GetComponent<AudioListener>().enabled = true;
			}

			IsTouchable = true;
		}

		/// <summary>
		/// Coroutine choosing the opening shot: a pending first gacha show takes over on first
		/// load; otherwise it glides to the roadside shop or the house.
		/// </summary>
		public IEnumerator InitAngle(bool isFirstLoad, bool isOpenRoadsideShop = false) {
			if (isFirstLoad && Farm.Farm.Instance.GachaManager != null && Farm.Farm.Instance.GachaManager.IsFirstShow) {
				Farm.Farm.Instance.GachaManager.TryToShowEffect(DefaultZoomValue);
			}
			else if (isOpenRoadsideShop) {
				MoveTo(Farm.Farm.Instance.RoadsideShop.transform.position, 3f, DefaultZoomValue);
			}
			else {
				Facility house = null;
				// Scans the facilities once per frame until one with the house id appears. It
				// yields a frame even after finding it and keeps waiting if none appears.
				while (house == null) {
					foreach (KeyValuePair<string, Facility> entry in Farm.Farm.Instance.Terrain.Facilities) {
						if (entry.Value.DataId == Define.HouseId) {
							house = entry.Value;
							break;
						}
					}

					yield return null;
				}

				if (isFirstLoad) {
					MoveTo(house.transform.position, 2.3f, DefaultZoomValue);
				}
				else {
					MoveTo(house.transform.position, 3f, DefaultZoomValue);
				}

				// 컬렉션 도전과제 달성, 수집 가능한 항목이 존재하면 집에 도전과제 보상 수집 이펙트 출력
				if (User.Instance.HasCollectibleAchievement()) {
					house.ShowAchievementIndicator();
				}
			}
		}

		public void Hold() {
			_hold = true;
		}

		public void Release() {
			_hold = false;
		}

		public void MoveTo(Vector3 position, float duration = 1.0f) {
			MoveTo(position, duration, Camera.main.orthographicSize);
		}

		/// <summary>
		/// Glides by the offset from where screen centre meets y = 0 to position, ending with
		/// position centred.
		/// </summary>
		public void MoveTo(Vector3 position, float duration, float zoom) {
			Vector3 worldPointUpLeft = ScreenToWorldPoint(new Vector2(Screen.width * 0.5f, Screen.height * 0.5f));
			Vector3 deltaWorldPoint = worldPointUpLeft - position;
			MoveBy(-deltaWorldPoint, duration, zoom);
		}

		public void MoveBy(Vector3 delta, float duration) {
			MoveBy(delta, duration, Camera.main.orthographicSize);
		}

		/// <summary>
		/// Stores the glide in the rotated frame at the current height for Update to play. Clearing
		/// uiTouched stops a held UI touch from blocking it.
		/// </summary>
		public void MoveBy(Vector3 delta, float duration, float zoom) {
			Vector3 pos = RotationalTransform(transform.position, transform.eulerAngles.y * Mathf.Deg2Rad);
			delta = RotationalTransform(delta, transform.eulerAngles.y * Mathf.Deg2Rad);
			moveBegin = pos;
			moveEnd = pos + delta;
			moveBegin.y = transform.position.y;
			moveEnd.y = transform.position.y;
			movingZoom = zoom;
			moveDuration = duration;
			moveBeginTime = Time.time;
			moving = true;
			uiTouched = false;
		}

		/// <summary>
		/// Maps a world position into UI space, nudged up 0.1. Slot types target viewport (0.37,
		/// 0.5); others target y 0.5 with x clamped to 0.5–0.6, so 0.8 becomes 0.6 and 0.3 becomes
		/// 0.5.
		/// </summary>
		public Vector3 MoveCamera(Vector3 position, FloatingType type, bool isForcedAutoMove = false) {
			Camera worldCamera = MainCamera.Instance.uiCamera;
			Vector3 pos = Camera.main.WorldToScreenPoint(position);
			pos = worldCamera.ScreenToWorldPoint(pos);
			pos.y += 0.1f;
			pos.z = 0.0f;

			bool isEnableAutoMove = true;

			// Set default position on world camera
			Vector3 worldPoint = worldCamera.WorldToViewportPoint(pos);
			// A point inside the central box causes no move unless forced, but the target spot is
			// still returned.
			if (!isForcedAutoMove &&
					worldPoint.x >= viewport_min_x && worldPoint.x <= viewport_max_x &&
					worldPoint.y >= viewport_min_y && worldPoint.y <= viewport_max_y) {
				isEnableAutoMove = false;
			}

			if (type == FloatingType.Slot) {
				worldPoint.x = 0.37f;
				worldPoint.y = 0.5f;
			}
			else {
				worldPoint.x = Mathf.Clamp(worldPoint.x, 0.5f, viewport_max_x);
				worldPoint.y = Mathf.Clamp(worldPoint.y, 0.5f, 0.5f);
			}

			Vector3 newPosition = worldCamera.ViewportToWorldPoint(worldPoint);

			// if differ position, adjust to world camera position
			if (Vector3.Distance(pos, newPosition) > 0.0f) {
				// Both spots are taken to the ground plane; gliding by their difference over 0.8 s
				// brings the object to the target spot.
				Vector3 delta = Instance.UIToWorldPoint(pos) - Instance.UIToWorldPoint(newPosition);

				if (isEnableAutoMove) {
					Instance.MoveBy(delta, 0.8f);
				}
			}

			return newPosition;
		}

		/// <summary>
		/// Rotates x and z about the y axis; the angle is in radians, as every caller converts with
		/// Deg2Rad or PI/180. y passes through.
		/// </summary>
		private Vector3 RotationalTransform(Vector3 pos, float degree) {
			return new Vector3(pos.x * Mathf.Cos(degree) - pos.z * Mathf.Sin(degree), pos.y, pos.x * Mathf.Sin(degree) + pos.z * Mathf.Cos(degree));
		}

		public Vector3 WorldToUIPoint(Vector3 worldPosition) {
			Vector3 screenPoint = Camera.main.WorldToScreenPoint(worldPosition);
			Vector3 uiPoint = uiCamera.ScreenToWorldPoint(screenPoint);
			uiPoint.z = 0f;
			return uiPoint;
		}

		/// <summary>
		/// The result lies on the ground plane y = 0.
		/// </summary>
		public Vector3 UIToWorldPoint(Vector3 uiPosition) {
			Vector3 screenPoint = uiCamera.WorldToScreenPoint(uiPosition);
			Vector3 worldPoint = ScreenToWorldPoint(screenPoint);
			return worldPoint;
		}

		/// <summary>
		/// Intersects the screen ray with the horizontal plane at height y.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 mousePosition, float y) {
			Ray ray = Camera.main.ScreenPointToRay(mousePosition);
			Vector3 worldPoint = ray.origin - ray.direction * (ray.origin.y - y) / ray.direction.y;
			return worldPoint;
		}

		public Vector3 ScreenToWorldPoint(Vector3 mousePosition) {
			Ray ray = Camera.main.ScreenPointToRay(mousePosition);
			Vector3 worldPoint = ray.origin - ray.direction * (ray.origin.y / ray.direction.y);
			return worldPoint;
		}

		/// <summary>
		/// Casts rays through viewport corners (0,1) and (1,0) onto the plane at the camera's
		/// height, rotates them by the yaw and derives half extents. Must rerun after any size
		/// change.
		/// </summary>
		private void CalcBounds() {
			float anglePi = transform.eulerAngles.y * Mathf.PI / 180f;
			calcPosition = RotationalTransform(transform.position, anglePi);
			
			Ray ray1 = Camera.main.ViewportPointToRay(new Vector3(0, 1, 0));
			Vector3 left_up = ray1.origin - ray1.direction * (ray1.origin.y - transform.position.y) / ray1.direction.y;
			left_up = RotationalTransform(left_up, anglePi);

			Ray ray2 = Camera.main.ViewportPointToRay(new Vector3(1, 0, 0));
			Vector3 right_down = ray2.origin - ray2.direction * (ray2.origin.y - transform.position.y) / ray2.direction.y;
			right_down = RotationalTransform(right_down, anglePi);
			
			topLeft = left_up;
			bottomRight = right_down;
			halfWidth = (bottomRight.x - topLeft.x) * 0.5f;
			halfHeight = (topLeft.z - bottomRight.z) * 0.5f;
		}
		
		public void AdjustUIAspect() {
			UIRoot uiRoot = StaticObjects.UIRoot;
			if (null == uiRoot) {
				return;
			}

			if (Screen.width <= 0 || Screen.height <= 0) {
				return;
			}

			// Long side over short side, so orientation doesn't matter; 1920x1080 gives 1.777 and
			// a width of 1100.
			float uiRootAspectLandscape = (float) Mathf.Max(Screen.width, Screen.height) / Mathf.Min(Screen.width, Screen.height);
			int curWidth = (int) (uiRootAspectLandscape * 619);
			// Only ever widens manualWidth.
			if (curWidth > uiRoot.manualWidth) {
				uiRoot.manualWidth = curWidth;
			}
		}
	}
}
