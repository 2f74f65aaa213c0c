/*
 * Screenshot menu. On Awake it fills the sample preview textures. Each preset button asks for
 * Android permission, closes the menu and hands its CameraPreset to ScreenshotManager for a JPEG
 * save.
 */
using UnityEngine;
using Melvator.UI;
using Melvator.Sound;
using Melvator.Util;
using Melvator.Struct;
using Facebook.MiniJSON;

public class ScreenshotUI : UIBase {

    private static CameraPreset PresetBase          = new CameraPreset(11f, new Vector3(-172, 150f, -155f));
    public static CameraPreset PresetEntire        = new CameraPreset(18f, new Vector3(-158f, 150f, -158));
    private static CameraPreset PresetArea1        = new CameraPreset(9f, new Vector3(-145f, 150f, -173));
    private static CameraPreset PresetArea2        = new CameraPreset(9f, new Vector3(-145f, 150f, -173));

    private static string BaseSampleImagePath      = "UI/Texture/screenshot1.png";
    private static string Area1SampleImagePath     = "UI/Texture/screenshot2.png";
    private static string EntireSampleImagePath    = "UI/Texture/screenshot4.png";

    public UITexture BaseSampleImage;
    public UITexture Area1SampleImage;
    public UITexture Area2SampleImage;
    public UITexture EntireSampleImage;

    public void Awake() {
        if(BaseSampleImage != null) { InitSampleImage(BaseSampleImage, BaseSampleImagePath); }
        if(Area1SampleImage != null) { InitSampleImage(Area1SampleImage, Area1SampleImagePath); }
        if(EntireSampleImage != null) { InitSampleImage(EntireSampleImage, EntireSampleImagePath); }
    }

    /// <summary>
    /// MakePixelPerfect resizes the widget to the loaded texture. The width and height read first
    /// are written back afterward, so the layout size stays the same while the image and mask
    /// material change.
    /// </summary>
    private void InitSampleImage(UITexture uiTexture, string path) {
        int tmpWidth = uiTexture.width;
        int tmpHeight = uiTexture.height;
        uiTexture.material = StaticObjects.Instance.MaskMaterial;
        uiTexture.mainTexture = Assets.Load<Texture>(path) as Texture2D;
        uiTexture.MakePixelPerfect();
        uiTexture.width = tmpWidth;
        uiTexture.height = tmpHeight;
    }

    #region ScreenShot

    public void ScreenshotPresetBase() {SaveScreenshot(PresetBase);}
    public void ScreenshotPresetArea1() { SaveScreenshot(PresetArea1); }
    public void ScreenshotPresetArea2() { SaveScreenshot(PresetArea2); }
    public void ScreenshotPresetEntire() { SaveScreenshot(PresetEntire); }

    /// <summary>
    /// The close and the save run inside the callback given to CheckAndroidPermission, so nothing
    /// happens until that call invokes it. The menu is closed before the save is requested.
    /// </summary>
    private void SaveScreenshot(CameraPreset cameraPreset) {
        StaticObjects.Instance.CheckAndroidPermission(new EventDelegate(() => {
            OnClose();
            ScreenshotManager.Instance.SaveScreenshot(cameraPreset,FileType.Jpg);
        }));
    }
    #endregion ScreenShot

    /// <summary>
    /// Closes through UIManager, the same way UIBase.OnBackBtn does.
    /// </summary>
    public void OnClose() {
        UIManager.Instance.Close(this, string.Empty);
    }
}
