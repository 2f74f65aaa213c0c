/*
 * Captures the farm view to an image file, setting up the camera and indicators before the capture
 * and restoring them afterwards. SaveScreenshot reads the visible screen once the frame ends and
 * writes a file named from the local time. SaveScreenshotForLoad renders the camera at twice the
 * screen size with the Crop, Livestock, Melvator and Effect layers culled, and writes a per-user
 * loading image that LoadScreenshot reads back. Both save paths hide active indicators, store the
 * camera's zoom, position and culling mask, and on their exit routes call ClearScreenShotMode,
 * which restores these and clears IsDoing so that another capture can start. Refresh registers the
 * file with the gallery on Android, then opens a review UI or shows a failure popup.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Melvator.Farm;
using Melvator.Struct;
using Melvator.UI;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Melvator.UnityUtils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ScreenshotManager : MonoBehaviour
{
	private static ScreenshotManager instance = null;
	/// <summary>
	/// Static list of the indicator objects this class switched off, so that ShowVisibleIndicator
	/// re-enables only those. ShowVisibleIndicator and Init both clear it.
	/// </summary>
	private static List<GameObject> IndicatoroffList;
	/// <summary>
	/// Java class used by the native screenshot helper. Init creates it only on Android, and only
	/// the Android branches below call its static methods.
	/// </summary>
	private static AndroidJavaClass AndroidObj = null;

	private Texture2D screenshotTexture;
	public bool IsDoing = false;

	/// <summary>
	/// Camera state saved before a preset is applied; ClearScreenShotMode writes it back. IsDoing
	/// blocks a new capture while one runs, so one saved set is enough.
	/// </summary>
	private float PrevZoomSize;
	private Vector3 PrevPos;
	private int PrevCullingMask;

	/// <summary>
	/// Creates a new ScreenshotManager GameObject on first access, without searching the scene for
	/// an existing one.
	/// </summary>
	public static ScreenshotManager Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject go = new GameObject();
				go.name = "ScreenshotManager";
				instance = go.AddComponent<ScreenshotManager>();
				instance.Init();
			}
			return instance;
		}
	}
	
    /// <summary>
    /// AddComponent runs Awake before instance is assigned, so the component created by Instance
    /// survives. Any other copy added once instance exists destroys its own GameObject.
    /// </summary>
    private void Awake()
   	{
   		if (instance != null && instance != this)
   		{
   			Destroy(gameObject);
   		}
   	}

	private void Init()
	{
		IsDoing = false;
		if (IndicatoroffList == null)
		{
			IndicatoroffList = new List<GameObject>();
		}
		else
		{
			IndicatoroffList.Clear();
		}

		if (AndroidObj == null && Application.platform == RuntimePlatform.Android)
		{
			AndroidObj = new AndroidJavaClass("com.ixtelin.plugin.MelvatorScreenShot");
		}
	}

	/// <summary>
	/// Sets the camera's maximum zoom, its current orthographic size and its position. The captures
	/// pass preset.Zoom for both sizes, and ClearScreenShotMode resets the maximum to 5.3 with the
	/// saved size and position.
	/// </summary>
	private void SetCamera(float maxZoomSize, float zoomSize, Vector3 pos)
	{
		MainCamera.Instance.zoomMaxOrthographicSize = maxZoomSize;
		MainCamera.Instance.GetComponent<Camera>().orthographicSize = zoomSize;
		MainCamera.Instance.GetComponent<Camera>().transform.position = pos;
	}

    public void SaveScreenshot(CameraPreset preset, FileType fileType = FileType.Jpg)
    {
		// Returns without doing anything while a capture is in progress.
		if (IsDoing)
			return;

		IsDoing = true;

		FarmUI.Instance.ScreenShotMode(true);
		
		HideVisibleIndicator();

		PrevZoomSize = MainCamera.Instance.GetComponent<Camera>().orthographicSize;
		PrevPos = MainCamera.Instance.GetComponent<Camera>().transform.position;

		SetCamera(preset.Zoom, preset.Zoom, preset.Pos);

		// This capture does not change the culling mask; it is saved only so that the shared
		// restore step can write it back.
		PrevCullingMask = MainCamera.Instance.GetComponent<Camera>().cullingMask;
		// Whole screen. It is read after WaitForEndOfFrame, so the frame drawn with the preset
		// camera and the hidden indicators is the one captured.
		Rect area = new Rect(0, 0, Screen.width, Screen.height);
		Instance.StartCoroutine(Instance.TakeScreenshot(fileType, area));
    }

    private IEnumerator TakeScreenshot(FileType fileType, Rect screenArea)
    {
        yield return new WaitForEndOfFrame();
        
		byte[] bytes;
		string path = null;
		try
		{
			// Replaces the texture from any earlier capture. The newest texture is kept because
			// Refresh hands it to the review UI.
			if (screenshotTexture != null)
				Destroy(screenshotTexture);
			screenshotTexture = new Texture2D((int)screenArea.width, (int)screenArea.height, TextureFormat.RGB24, false);
			screenshotTexture.ReadPixels(screenArea, 0, 0);
			screenshotTexture.Apply();
			
			string typeStr;
			if (fileType == FileType.Png)
			{
        		bytes = screenshotTexture.EncodeToPNG();
				typeStr = ".png";
			}
			else
			{
				bytes = screenshotTexture.EncodeToJPG();
				typeStr = ".jpg";
			}

			// The name uses the format hour-minute-second_day-month-two-digit-year. Two captures
			// in the same second get the same name, and File.WriteAllBytes overwrites the earlier
			// file.
			string dateStr = DateTime.Now.ToString("HH-mm-ss_dd-MM-yy");
			string filename = string.Format("{0}{1}", dateStr, typeStr);
			if (Application.platform == RuntimePlatform.Android)
			{
				// An empty directory from the helper aborts the capture and restores the view; the
				// file goes into a fixed subfolder of that directory.
				string pictureDirPath = AndroidObj.CallStatic<string>("GetPictureDirPath");
				if (string.IsNullOrEmpty(pictureDirPath))
				{
					ClearScreenShotMode();
					yield break;
				}
				
				pictureDirPath = Path.Combine(pictureDirPath, "Zalterex");

				path = Path.Combine(pictureDirPath, filename);

				string PhotoDirectory = Path.GetDirectoryName(path);
				// Directory.CreateDirectory does nothing when the folder already exists.
				Directory.CreateDirectory(PhotoDirectory);
			}
			else
			{
				path = Path.Combine(Application.persistentDataPath, filename);
			}

			File.WriteAllBytes(path, bytes);
		}
		catch (Exception ex)
		{
			// A failure while encoding or writing is logged and the view restored, and the gallery
			// step is skipped.
			Debug.LogError(ex.Message);
			ClearScreenShotMode();
			yield break;
		}

		// One-second pause before the gallery step.
		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine(Refresh(bytes, path));
	}

	// Save as loadingscreenshot.jpg
	public void SaveScreenshotForLoad(CameraPreset preset, Action callback, FileType fileType = FileType.Jpg)
	{
		// Skips the capture but still runs the callback when a capture is running, when the farm
		// is loading lazily, or when there is no user id for the filename, so the caller always
		// continues.
		if (IsDoing || Farm.Instance.isLazyLoading || User.Instance.SocialInfo == null || string.IsNullOrEmpty(User.Instance.SocialInfo.Uid))
		{
			if(callback != null)
				callback();
			return;
		}

		IsDoing = true;

		FarmUI.Instance.ScreenShotMode(true);
		
		HideVisibleIndicator();

		PrevZoomSize = MainCamera.Instance.GetComponent<Camera>().orthographicSize;
		PrevPos = MainCamera.Instance.GetComponent<Camera>().transform.position;

		SetCamera(preset.Zoom, preset.Zoom, preset.Pos);

		// overrride to Screenshot only Background
		Camera mainCamera = MainCamera.Instance.GetComponent<Camera>();
		PrevCullingMask = mainCamera.cullingMask;
		// Each line clears one layer's bit. For example, if Crop were layer 8, ~(1 << 8) zeroes
		// bit 8 and keeps every other bit.
		mainCamera.cullingMask &= ~(1 << LayerMask.NameToLayer("Crop"));
		mainCamera.cullingMask &= ~(1 << LayerMask.NameToLayer("Livestock"));
		mainCamera.cullingMask &= ~(1 << LayerMask.NameToLayer("Melvator"));
		mainCamera.cullingMask &= ~(1 << LayerMask.NameToLayer("Effect"));

		// Double the screen size. The area sizes both the render texture and the read, so the
		// image is rendered off screen at that resolution and is not read from the display.
		Rect area = new Rect(0, 0, Screen.width * 2, Screen.height * 2);
		Instance.StartCoroutine(Instance.TakeScreenshotForLoad(fileType, area, callback));
	}
	
	private IEnumerator TakeScreenshotForLoad(FileType fileType, Rect screenArea, Action callback)
	{
		yield return new WaitForEndOfFrame();
		
		byte[] bytes;
		string path = null;
		try {
			// Renders the camera once into a render texture and reads it into screenshotTexture
			// while it is the active target. The render texture is then detached and destroyed so
			// that later frames draw to the screen again.
			RenderTexture renderTex = new RenderTexture((int)screenArea.width, (int)screenArea.height, 24);
			renderTex.format = RenderTextureFormat.ARGB32;
			
        	MainCamera.Instance.GetComponent<Camera>().targetTexture = renderTex;
        	MainCamera.Instance.GetComponent<Camera>().Render();
		
        	RenderTexture.active = renderTex;
			screenshotTexture = new Texture2D((int)screenArea.width, (int)screenArea.height, TextureFormat.RGB24, false);
			screenshotTexture.ReadPixels(screenArea, 0, 0);
			screenshotTexture.Apply();
			
        	MainCamera.Instance.GetComponent<Camera>().targetTexture = null;
			RenderTexture.active = null;
			Destroy(renderTex);
        	
			string typeStr;
			if (fileType == FileType.Png)
			{
        		bytes = screenshotTexture.EncodeToPNG();
				typeStr = ".png";
			}
			else
			{
				bytes = screenshotTexture.EncodeToJPG();
				typeStr = ".jpg";
			}

			// Named loadingscreenshot_, then the uid, then the extension, giving one file per user
			// that is replaced each time. File.Delete removes any old copy and does nothing when
			// there is none.
			string filename = string.Format("{0}_{1}{2}", "loadingscreenshot", User.Instance.SocialInfo.Uid, typeStr);
			if (Application.platform == RuntimePlatform.Android)
			{
				string pictureDirPath = AndroidObj.CallStatic<string>("GetPictureDirPath");
				if (string.IsNullOrEmpty(pictureDirPath))
				{
					ClearScreenShotMode();
					if (callback != null)
						callback();
					yield break;
				}
				
				pictureDirPath = Path.Combine(pictureDirPath, "Zalterex");

				path = Path.Combine(pictureDirPath, filename);

				string PhotoDirectory = Path.GetDirectoryName(path);
				Directory.CreateDirectory(PhotoDirectory);
			}
			else
			{
				path = Path.Combine(Application.persistentDataPath, filename);
			}

			File.Delete(path);
			File.WriteAllBytes(path, bytes);
		}
		catch (Exception ex)
		{
			// Every failure route still runs the callback so that the caller is not left waiting.
			Debug.LogError(ex.Message);
			ClearScreenShotMode();
			if (callback != null)
				callback();
			yield break;
		}
		
		// Records the save time as DateTime.ToBinary in ObscuredPrefs and flushes it to storage.
		DateTime time = DateTime.Now;
		ObscuredPrefs.SetLong("screenshot_savetime", time.ToBinary());
		ObscuredPrefs.Save();
		
		// noDelay skips the 0.6 s pause in Refresh, and the callback runs one frame after Refresh
		// finishes.
		yield return StartCoroutine(Refresh(bytes, path, true));
		yield return null;
		
		if (callback != null)
			callback();
	}

	/// <summary>
	/// Builds the same per-user path with a .jpg extension. Returns the decoded texture, or null
	/// when the directory is unknown or reading fails, for example before any file exists.
	/// LoadImage resizes the texture to match the image, replacing the screen-sized starting size.
	/// </summary>
	public Texture2D LoadScreenshot()
	{
		string path = string.Empty;
		if (Application.platform == RuntimePlatform.Android)
		{
			string pictureDirPath = AndroidObj.CallStatic<string>("GetPictureDirPath");
			if (string.IsNullOrEmpty(pictureDirPath))
				return null;
			
			pictureDirPath = Path.Combine(pictureDirPath, "Zalterex");

			path = Path.Combine(pictureDirPath, string.Format("{0}_{1}{2}", "loadingscreenshot", User.Instance.SocialInfo.Uid, ".jpg"));

			string PhotoDirectory = Path.GetDirectoryName(path);
			Directory.CreateDirectory(PhotoDirectory);
		}
		else
		{
			path = Path.Combine(Application.persistentDataPath, string.Format("{0}_{1}{2}", "loadingscreenshot", User.Instance.SocialInfo.Uid, ".jpg"));
		}

		Texture2D texture = null;
		try
		{
			byte[] imageBytes = File.ReadAllBytes(path);
			texture = new Texture2D(Screen.width, Screen.height);
			texture.LoadImage(imageBytes);
			return texture;
		}
		catch(Exception)
		{
		}

		return null;
	}

	/// <summary>
	/// On Android, asks the helper to add the file to the gallery and casts its int result to
	/// SaveResult. Other platforms keep NotSaved but skip the failure popup because of the platform
	/// check, and go straight to the review UI with screenshotTexture.
	/// </summary>
	IEnumerator Refresh(byte[] bytes, string path, bool noDelay = false)
	{		
		SaveResult saved = SaveResult.NotSaved;
		try
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				saved = (SaveResult)AndroidObj.CallStatic<int>("addImageToGallery", path);
			}
		}
		catch (Exception ex)
		{
			Debug.LogError(ex.Message);
			ClearScreenShotMode();
			yield break;
		}

		if (saved == SaveResult.NotSaved && Application.platform == RuntimePlatform.Android)
		{
			CommonUI.Show(L.Get("Btn.Menu.ScreenShot.Result", true), L.Get("Btn.Menu.ScreenShot.Failure", true));
		}
		else
		{
			ScreenshotReviewUI ui = UIManager.Instance.Open<ScreenshotReviewUI>();
			if (ui != null)
			{
				ui.SetScreenshot(screenshotTexture);
			}
		}
		// The regular capture waits 0.6 s before the camera and indicators are restored.
		if (!noDelay)
		{
			yield return new WaitForSeconds(0.6f);
		}

		ClearScreenShotMode();
	}

	/// <summary>
	/// Undoes the capture setup in order: turns the UI screenshot mode off, restores the camera,
	/// restores the culling mask, shows the hidden indicators again and clears IsDoing last.
	/// </summary>
	private void ClearScreenShotMode()
	{
		FarmUI.Instance.ScreenShotMode(false);

		SetCamera(5.3f, PrevZoomSize, PrevPos);
		MainCamera.Instance.GetComponent<Camera>().cullingMask = PrevCullingMask;

		ShowVisibleIndicator();

		IsDoing = false;
	}

	/// <summary>
	/// Turns off each active indicator on terrain facilities, the roadside shop, both adventure
	/// docks, the board and the gacha manager, recording each in IndicatoroffList. Indicators that
	/// were already hidden are skipped, so they stay hidden afterwards. Returns false only when the
	/// list is missing.
	/// </summary>
	private bool HideVisibleIndicator()
	{
		if (IndicatoroffList == null)
			return false;

		if (Melvator.Farm.Farm.Instance.Terrain != null)
		{
			foreach (KeyValuePair<string, Facility> kv in Farm.Instance.Terrain.Facilities)
			{
				if (kv.Value == null || kv.Value.Indicator == null || kv.Value.Indicator.gameObject.activeSelf == false)
					continue;
				
				kv.Value.Indicator.gameObject.SetActive(false);
				IndicatoroffList.Add(kv.Value.Indicator.gameObject);
			}
		}

		if (Melvator.Farm.Farm.Instance.RoadsideShop != null)
		{
			UIFacility shop = Melvator.Farm.Farm.Instance.RoadsideShop.GetComponent<UIFacility>();
			if (shop != null && shop.Indicator != null && shop.Indicator.gameObject.activeSelf)
			{
				shop.Indicator.gameObject.SetActive(false);
				IndicatoroffList.Add(shop.Indicator.gameObject);
			}
		}

		if (Melvator.Farm.Farm.Instance.AdvManager.AdvDock != null)
		{
			UIFacility o = Melvator.Farm.Farm.Instance.AdvManager.AdvDock.GetComponent<UIFacility>();
			if (o != null && o.Indicator != null && o.Indicator.gameObject.activeSelf)
			{
				o.Indicator.gameObject.SetActive(false);
				IndicatoroffList.Add(o.Indicator.gameObject);
			}
		}

		if (Farm.Instance.AdvManager.AdvBreakDock != null)
		{
			UIFacility o = Farm.Instance.AdvManager.AdvBreakDock.GetComponent<UIFacility>();
			if (o != null && o.Indicator != null && o.Indicator.gameObject.activeSelf)
			{
				o.Indicator.gameObject.SetActive(false);
				IndicatoroffList.Add(o.Indicator.gameObject);
			}
		}
		
		if (Melvator.Farm.Farm.Instance.Board != null)
		{
			UIFacility o = Melvator.Farm.Farm.Instance.Board.GetComponent<UIFacility>();
			if (o != null && o.Indicator != null && o.Indicator.gameObject.activeSelf)
			{
				o.Indicator.gameObject.SetActive(false);
				IndicatoroffList.Add(o.Indicator.gameObject);
			}
		}

		if (Melvator.Farm.Farm.Instance.GachaManager != null)
		{
			Melvator.Farm.Gacha.GachaManager gacha = Melvator.Farm.Farm.Instance.GachaManager;
			if (gacha != null && gacha.Indicator != null && gacha.Indicator.gameObject.activeSelf == true)
			{
				gacha.Indicator.gameObject.SetActive(false);
				IndicatoroffList.Add(gacha.Indicator.gameObject);
			}
		}
		
		return true;
	}

	/// <summary>
	/// Re-enables only the objects that HideVisibleIndicator switched off, skipping destroyed ones.
	/// It then empties the list, so a second call does nothing.
	/// </summary>
	private void ShowVisibleIndicator()
	{
		if (IndicatoroffList == null)
			return;

		for( int i = 0 ; i < IndicatoroffList.Count ; i++ )
		{
			if (IndicatoroffList[i] == null)
				continue;
			
			IndicatoroffList[i].SetActive(true);
		}
		IndicatoroffList.Clear();
	}
}
