/*
 * Flies a new-year event character icon from a source object to the farm screen's new-year event
 * module. It returns early with nothing spawned when the source, the UI root or the prefab is
 * missing. Otherwise it spawns the prefab under the UI root, picks the sprite from the character
 * number, starts it fully transparent, and hands it to the inherited Earn with two sound file
 * names.
 */
using Melvator.Util;
using UnityEngine;

namespace Melvator.UI.Screen
{
    /// <summary>
    /// 설날 이벤트 글자(캐릭터)를 얻었을 때, 글자 아이콘이 얻은 곳에서 농장 화면의 설날 이벤트 버튼으로 날아가는 연출.
    /// </summary>
    public class EventNewYearDropItem : EventWhiteDayDropItem
    {
        public static void EarnNewYearCharacter(GameObject from, int character)
        {
            if (null == from || null == StaticObjects.UIRoot)
            {
                return;
            }

            GameObject prefab = Assets.Load<GameObject>("UI/Prefab/UI/NewYearDropItem.prefab");
            if (prefab == null)
            {
                return;
            }

            GameObject obj = Instantiate(prefab) as GameObject;
            EventNewYearDropItem item = obj.GetComponent<EventNewYearDropItem>();
            // Adds the component when the prefab lacks it, so the rest of the method always has an
            // item to drive.
            if (item == null)
            {
                item = obj.AddComponent<EventNewYearDropItem>();
            }
            item.gameObject.SetActive(true);
            item.gameObject.transform.parent = StaticObjects.UIRoot.transform;
            // Setting transform.parent keeps the world scale, so the local scale is reset to one
            // to match the UI root's units.
            item.gameObject.transform.localScale = Vector3.one;
            if (item.sprite != null)
            {
                // Character 3, for example, gives the sprite name "event_newyear_3".
                item.sprite.spriteName = string.Format("event_newyear_{0}", character);
                item.sprite.alpha = 0;
            }

            GameObject to = FarmUI.Instance.EventNewYearModule;
            item.Earn(from, to, 0, "se048_advent_exp.ogg", "se049_get_exp.ogg");
        }
    }
}
