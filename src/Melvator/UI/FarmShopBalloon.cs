/*
 * Shows a fading balloon that follows a world object every frame. SetTarget resets the offsets and
 * the horizontal lock, fills the texts and icon, fades in and starts the follow loop. Passing null
 * fades the balloon out and lets the loop end. SetOffsetX, SetOffsetY and SetFixedHorizontally
 * therefore only hold when called after SetTarget.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Melvator.Data;
using Melvator.Types;

namespace Melvator.UI {
    public class FarmShopBalloon : MonoBehaviour
    {
        public UISprite sprite;
        public UILabel label;
        public UILabel	labelDesc;
        public UISprite Icon;
        public TweenAlpha tween;

        private GameObject target;
        private bool isFixedHorizontally;
        private float offsetY;
        private float offsetX;
        public void SetTarget(GameObject go, string text, string desc="", bool isVertical = true)
        {
            this.gameObject.SetActive(true);
            this.target = go;
            this.isFixedHorizontally = false;
            this.offsetY = 0f;
            this.offsetX = 0f;

            // A null target plays the fade in reverse and starts no follow loop; a running loop
            // stops on its next frame.
            if (go == null)
            {
                tween.PlayReverse();
            }
            else
            {
                UIHelper.ChangeFont(label.gameObject);
                tween.PlayForward();
                label.text = text;

                if(labelDesc!=null && !string.IsNullOrEmpty(desc))
                {
					labelDesc.text = desc;
                }
				
                // desc also serves as the deco icon key; the old sprite and any child texture are
                // cleared first, so a missing icon leaves nothing stale.
                if(Icon!=null && !string.IsNullOrEmpty(desc))
                {
                    Icon.spriteName = string.Empty;
                    UITexture tex = Icon.GetComponentInChildren<UITexture>();
                    if (tex != null) tex.mainTexture = null;
                    UIHelper.SetDecoIcon(Icon, desc);
                }
                

                StopAllCoroutines();
                StartCoroutine(UpdatePosition(isVertical));
            }
        }

        public void SetFixedHorizontally(bool val)
        {
            isFixedHorizontally = val;
        }

        public void SetOffsetY(float offsetY)
        {
            this.offsetY = offsetY;
        }

        public void SetOffsetX(float offsetX)
        {
            this.offsetX = offsetX;
        }

        void Start()
        {
            // Starts fully transparent, so nothing shows before the fade runs.
            sprite.alpha = 0f;
        }

        private IEnumerator UpdatePosition(bool isVertical)
        {
            while (null != target)
            {
                Vector3 pos = target.transform.position;
                // Vertical mode sits 0.4 units above the target plus offsetY; horizontal mode
                // keeps the target's height and shifts x by -0.1 plus offsetX.
                if (isVertical)
                {
                    pos.y = target.transform.position.y + 0.4f + offsetY;

                    transform.position = pos;

                    // Near a screen edge the label slides inward by 30% of its width, closing 20%
                    // of the gap per frame: for a 200-wide label with the mouse in the left fifth,
                    // the goal is 60, and x moves from 0 to 12, then 21.6.
                    float mouseXPercent = Input.mousePosition.x / UnityEngine.Screen.width;
                    float offset = 0;
                    if (!isFixedHorizontally)
                    {
                        if (mouseXPercent < 0.2f)
                        {
                            offset = label.width * 0.3f;
                        }
                        else if (mouseXPercent > 0.8f)
                        {
                            offset = -label.width * 0.3f;
                        }
                    }

                    Vector3 pos2 = label.transform.localPosition;
                    pos2.x = pos2.x + (0.2f * (offset - pos2.x));
                    label.transform.localPosition = pos2;
                }
                else
                {
                    pos.x = target.transform.position.x - 0.1f + offsetX;

                    transform.position = pos;
                }

                yield return null;
            }
        }
    }
}
