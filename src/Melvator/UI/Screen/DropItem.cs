/*
 * Earn methods choose the display each kind of gain flies to and pass it to Earn, with an optional
 * arrival tween and a refresh callback. Earn takes an icon from Create and starts Fly. SpendItem
 * and SpendMaterials take icons in the same way and start Spend, delaying each material by its
 * place in the list. Create reuses an inactive pooled icon, or adds the prefab under the UI root,
 * and counts it in StaticObjects.DropItemCount. Finish, called at the end of each animation or
 * when Earn cannot animate, lowers that count and deactivates the icon for reuse.
 */
using System.Collections;
using System.Collections.Generic;

using Melvator.Data;
using Melvator.Types;
using Melvator.UnityUtils;
using Melvator.Util;

using UnityEngine;

namespace Melvator.UI.Screen
{
    /// <summary>
    /// 얻거나 쓴 것을 보여 주는 아이콘. 얻은 것은 오브젝트에서 화면 위쪽의 해당 표시(돈, 캐시, 경험치, 창고...)로 날아가고,
    /// 쓴 것은 오브젝트 위로 떠오르며 사라진다. 다 쓴 아이콘은 StaticObjects.DropItemPool 에 모아 다시 쓴다.
    /// </summary>
    public class DropItem : MonoBehaviour
    {
        private const string PrefabPath = "UI/Prefab/UI/DropItem.prefab";
        /// <summary>
        /// Seconds taken both by a flight and by a rise.
        /// </summary>
        private const float Duration = 1f;
        /// <summary>
        /// Extra wait per spend index: index 3 waits 0.6 s.
        /// </summary>
        private const float SpendDelay = 0.2f;

        public UISprite sprite;
        public UILabel label;

        public static void EarnItem(string dataId, GameObject from, int count, ItemType type, bool showGauge, bool showBonus, GameObject storageObj = null)
        {
            // A given storage object replaces the default storage display as the target.
            GameObject to = storageObj != null ? storageObj : UserState.dropItem.gameObject;
            // On arrival only the storage gauge entry of this item is refreshed.
            Earn(from, to, dataId, count, null, () => FarmUI.Instance.storageGauge.Refresh(dataId, showGauge));
        }

        public static void EarnGameMoney(GameObject from, int count)
        {
            Earn(from, UserState.dropGameMoney.gameObject, Define.GameMoneyItem, count, UserState.tweenGameMoney, UserState.Refresh);
        }

        public static void EarnCash(GameObject from, int count)
        {
            Earn(from, UserState.dropCash.gameObject, Define.CashItem, count, UserState.tweenCash, UserState.Refresh);
        }

        public static void EarnExp(GameObject from, int exp)
        {
            // A null dataId hides the sprite, so only the "+exp" text flies.
            Earn(from, UserState.dropExp.gameObject, null, exp, UserState.tweenExp, UserState.Refresh);
        }

        public static void EarnMelvatorPoint(string dataId, GameObject from, int count)
        {
            Earn(from, UserState.dropMelvatorPoint.gameObject, dataId, count, UserState.tweenMelvatorPoint, null);
        }

        public static void EarnSlotTicket(string dataId, GameObject from, int count)
        {
            Earn(from, UserState.dropSlotTicket.gameObject, dataId, count, UserState.tweenSlotTicket, UserState.Refresh);
        }

        /// <summary>
        /// 따로 표시가 없는 재화(뽑기권, 선물 코인 등)는 창고 쪽으로 날아간다.
        /// </summary>
        public static void EarnEtc(string dataId, GameObject from, int count)
        {
            Earn(from, UserState.dropItem.gameObject, dataId, count, null, null);
        }

        public static void EarnDP(int dp, GameObject from)
        {
            // DP flies to the bottom bar's container and shows only its number.
            Earn(from, FarmUI.Instance.bottom.DPContainer, null, dp, null, null);
        }

        /// <summary>
        /// index 번째로 쓴 것은 그만큼 늦게 떠오른다.
        /// </summary>
        public static void SpendItem(string itemId, GameObject from, int count, int index = 0)
        {
            DropItem item = Create(itemId, string.Format("-{0}", count));
            if (item == null || from == null)
            {
                return;
            }
            // The start point is converted to UI space by CalcPosition.
            item.transform.position = CalcPosition(from);
            item.StartCoroutine(item.Spend(index * SpendDelay));
        }

        public static void SpendMaterials(List<CountData> materials, GameObject from)
        {
            if (materials == null)
            {
                return;
            }
            for (int i = 0; i < materials.Count; i++)
            {
                SpendItem(materials[i].DataId, from, materials[i].Count, i);
            }
        }

        private static UserStateUI UserState
        {
            get { return FarmUI.Instance.userState; }
        }

        private static void Earn(GameObject from, GameObject to, string dataId, int count, UITweener arrivalTween, System.Action arrived)
        {
            // The display it flies to shows the new value once it lands, or at once when nothing can fly.
            DropItem item = Create(dataId, string.Format("+{0}", count));
            if (item == null || from == null || to == null)
            {
                if (item != null)
                {
                    item.Finish();
                }
                if (arrived != null)
                {
                    arrived();
                }
                return;
            }
            item.transform.position = CalcPosition(from);
            // The target position is taken once here, so a display that moves during the flight is
            // not followed.
            item.StartCoroutine(item.Fly(CalcPosition(to), arrivalTween, arrived));
        }

        /// <summary>
        /// UI 에 있는 오브젝트는 그 위치를, 농장 오브젝트는 화면에 보이는 위치를 UI 좌표로 쓴다.
        /// </summary>
        private static Vector3 CalcPosition(GameObject target)
        {
            // An object under an NGUI UIRoot already has a UI position.
            if (null != target.GetComponentInParent<UIRoot>())
            {
                return target.transform.position;
            }
            // Farm objects are projected from world space through MainCamera.WorldToUIPoint.
            return MainCamera.Instance.WorldToUIPoint(target.transform.position);
        }

        private static DropItem Create(string dataId, string text)
        {
            StaticObjects statics = StaticObjects.Instance;
            // The first pooled icon that still exists and is inactive is reused; destroyed entries
            // are skipped.
            DropItem item = statics.DropItemPool.Find(x => x != null && !x.gameObject.activeSelf);
            if (item == null)
            {
                UIRoot root = StaticObjects.UIRoot;
                GameObject prefab = AssetLoader.Instance.Load<GameObject>(PrefabPath);
                if (root == null || prefab == null)
                {
                    // With no root or prefab there is no icon, and callers handle the null.
                    return null;
                }
                item = NGUITools.AddChild(root.gameObject, prefab).GetComponent<DropItem>();
                statics.DropItemPool.Add(item);
            }

            item.gameObject.SetActive(true);
            // Scale is reset because an icon switched off during Spend's wait keeps a zero scale.
            item.transform.localScale = Vector3.one;
            // With a null or empty dataId the sprite is hidden and no icon is looked up.
            item.sprite.gameObject.SetActive(!string.IsNullOrEmpty(dataId));
            if (!string.IsNullOrEmpty(dataId))
            {
                UIHelper.SetItemIcon(item.sprite, dataId);
            }
            item.label.text = text;
            // Counts live icons; Finish lowers it again.
            statics.DropItemCount++;
            return item;
        }

        private IEnumerator Fly(Vector3 to, UITweener arrivalTween, System.Action arrived)
        {
            Vector3 from = transform.position;
            // time / Duration runs from 0 toward 1, so half a second in, the icon is halfway.
            for (float time = 0f; time < Duration; time += Time.deltaTime)
            {
                transform.position = Vector3.Lerp(from, to, time / Duration);
                yield return null;
            }
            // The loop stops just short of 1, so the icon is snapped to the exact target.
            transform.position = to;

            if (arrivalTween != null)
            {
                // The tween is rewound first so every arrival plays it again from the start.
                arrivalTween.ResetToBeginning();
                arrivalTween.PlayForward();
            }
            if (arrived != null)
            {
                arrived();
            }
            Finish();
        }

        private IEnumerator Spend(float delay)
        {
            // 기다리는 동안은 크기를 0 으로 숨긴다. 끄면 코루틴이 멈춘다.
            if (delay > 0f)
            {
                transform.localScale = Vector3.zero;
                yield return new WaitForSeconds(delay);
                transform.localScale = Vector3.one;
            }

            Vector3 from = transform.position;
            // The icon rises 0.2 world units over Duration.
            Vector3 rise = new Vector3(0f, 0.2f, 0f);
            for (float time = 0f; time < Duration; time += Time.deltaTime)
            {
                transform.position = from + rise * (time / Duration);
                yield return null;
            }
            Finish();
        }

        private void Finish()
        {
            StaticObjects.Instance.DropItemCount--;
            // Deactivation returns the icon to the pool for Create.
            gameObject.SetActive(false);
        }
    }
}
