/*
 * Shown after a screenshot was saved to the gallery: previews the saved picture until closed.
 */
using UnityEngine;
using Melvator.UI;

public class ScreenshotReviewUI : UIBase {

    public UITexture Screenshot;

    public void SetScreenshot(Texture2D texture) {
        Screenshot.mainTexture = texture;
    }

    public override void OnBackBtn() {
        OnClose();
    }

    public void OnClose() {
        UIManager.Instance.Close(this);
    }
}
