/*
 * Plays a short reward animation in which a UI icon flies from a source object to a target object.
 * Create loads the prefab and parents it under the UI root, with the icon taken from a setting and
 * with zero alpha. Earn then places it over the source, plays sounds and starts a flight coroutine
 * plus scale and fade tweens that all run at once. When the flight ends, MoveEarn plays the
 * arrival sound and destroys the object.
 */
using System.Collections;
using Holoville.HOTween;
using Melvator.Data;
using Melvator.Sound;
using Melvator.UnityUtils;
using Melvator.Util;
using UnityEngine;

namespace Melvator.UI.Screen
{
    public class EventWhiteDayDropItem : MonoBehaviour
    {
        public UISprite sprite;

        /// <summary>
        /// Uses zero offsets, so the result is the target's own pivot mapped into UI space.
        /// </summary>
        protected static Vector3 CalcPosition(GameObject target)
        {
            return CalcPosition(target, 0f, 0f, 0f);
        }

        /// <summary>
        /// Objects on the game UI layer are already in UI space and their transformed point is used
        /// as is. Any other object has its offset divided by 50 (an addX of 100 becomes 2 local
        /// units), and the point is then mapped through MainCamera into UI coordinates.
        /// </summary>
        protected static Vector3 CalcPosition(GameObject target, float addX, float addY, float addZ)
        {
            Vector3 position;

            if (Define.GameUILayer == target.layer)
            {
                position = target.transform.TransformPoint(addX, addY, addZ);
            }
            else
            {
                position = target.transform.TransformPoint(addX / 50, addY / 50, addZ / 50);
                position = MainCamera.Instance.WorldToUIPoint(position);
            }

            return position;
        }

        /// <summary>
        /// ホワイトデーのランダムボックスを獲得する演出を再生する.
        /// </summary>
        public static void EarnWhiteDayRandomBox(GameObject from)
        {
            if (null == from)
            {
                return;
            }

            EventWhiteDayDropItem item = Create();
            GameObject to = FarmUI.Instance.friendState.homeBtnEffect;
            item.Earn(from, to, 0, "se048_advent_exp.ogg", "se049_get_exp.ogg");
        }

        protected void Earn(GameObject from, GameObject to, int count,
            string createSoundName, string motionSoundName)
        {
            if (null == from || null == to)
            {
                return;
            }

            if (null != createSoundName)
            {
                SoundManager.Instance.PlaySound(createSoundName);
            }

            SoundManager.Instance.PlaySound("se055_inhale.ogg");

            // 表示位置を、アイテムの中心にセットする.
            transform.position = CalcPosition(from);

            // Starts at half size, and the tween below grows it back to full size during the first
            // 0.6 s of the 1.1 s flight.
            transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

            Vector3 toPosition = CalcPosition(to);

            StartCoroutine(MoveEarn(toPosition, 1.1f, motionSoundName));

            HOTween.To(transform, 0.6f, "localScale", Vector3.one, false, EaseType.EaseOutCubic, 0);
            // Create left alpha at 0, so the icon fades in over 0.3 s while it is already moving.
            HOTween.To(sprite, 0.3f, "alpha", 1f, false, EaseType.EaseOutCubic, 0);
        }

        private IEnumerator MoveEarn(Vector3 toPosition, float duration, string soundName)
        {
            Vector3 startPosition = transform.position;
            Vector3 diff = toPosition - startPosition;
            Vector3 pos = transform.position;

            float time = 0.0f;

            while (true)
            {
                // t is the share of the flight already done, from 0 at the start towards 1 at the
                // end.
                float t = time / duration;

                float Weight1 = 1f;
                float Weight2 = 1f;
                float WeightLoopCount = 5;

                // After the loop, Weight1 is t^5 and Weight2 is t^4, because the last pass skips
                // Weight2.
                for (int i = 0; i < WeightLoopCount; ++i)
                {
                    Weight1 *= t;
                    if (i != WeightLoopCount - 1f)
                    {
                        Weight2 *= t;
                    }
                }

                pos.y = diff.y * Weight1 + startPosition.y;
                // x follows t^4(2 - t) while y follows t^5, so the icon moves sideways before it
                // climbs or drops. At t = 0.5, x has covered about 9% of the distance and y about
                // 3%. At t = 1, both have covered 100%.
                pos.x = -diff.x * Weight2 * (t - 2) + startPosition.x;

                transform.position = pos;

                time += Time.deltaTime;

                if (time >= duration)
                {
                    break;
                }

                yield return null;
            }

            // Plays on arrival, and then the object removes itself, so each instance makes only
            // one flight.
            if (null != soundName)
            {
                SoundManager.Instance.PlaySound(soundName);
            }

            Destroy(gameObject);
        }

        /// <summary>
        /// Returns null when there is no UI root, the prefab fails to load or instantiation fails.
        /// </summary>
        protected static EventWhiteDayDropItem Create()
        {
            UIRoot ui = StaticObjects.UIRoot;
            if (null == ui)
            {
                return null;
            }

            GameObject prefab = (Assets.Load<GameObject>("UI/Prefab/UI/WhiteDayDropItem.prefab"));
            if (prefab == null)
            {
                return null;
            }

            GameObject obj = (Instantiate(prefab)) as GameObject;
            if (obj == null)
            {
                return null;
            }

            EventWhiteDayDropItem item = obj.GetComponent<EventWhiteDayDropItem>();
            item.gameObject.SetActive(true);

            // ホワイトデーのランダムボックスデータを取得.
            string value = SettingData.GetSettingValue(
                "EventWhiteDayBoxDataId", "19100000").Trim();
            // The setting value, trimmed of surrounding whitespace, is used as the item id for the
            // icon.
            UIHelper.SetItemIcon(item.sprite, value);

            // Parenting under the UI root makes the item draw with the UI, and alpha 0 keeps it
            // invisible until Earn fades it in.
            item.gameObject.transform.parent = ui.transform;
            item.gameObject.transform.localScale = Vector3.one;
            item.sprite.alpha = 0;

            return item;
        }
    }
}
