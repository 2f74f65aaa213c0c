/*
 * Mailbox object on the farm. A press plays its "Click" animation and starts a half-second timer,
 * and the mailbox opens when that timer fires only if a click arrived in the meantime; without an
 * Animator a click opens it at once. Opening either claims pending gift-box items through a server
 * action and shows them in a reward popup, or, when there are no gifts, opens the post window if
 * no other UI is open. Farm.Instance.LatestTouchedObject links the press to the open, so only the
 * object touched last acts. A floating indicator is built on Start and shown or hidden from
 * outside.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Melvator;
using Melvator.Farm;
using Melvator.UI;
using Melvator.UI.small;
using Melvator.UI.Screen;

namespace Melvator.Farm
{
    public class UIPost : MonoBehaviour
    {
        public GameObject Mail;
        public bool enableFriend = false;
        public long UpdatedTime = 0;

        //안내 화살표
        FacilityIndicator Indicator;

        //애니메이션 재생시 대응
        Animator ani;
        /// <summary>
        /// Seconds OpenDelay waits after a press before it may open the mailbox.
        /// </summary>
        const float duration = 0.5f;
        /// <summary>
        /// Set while the press delay runs, so repeated presses don't restart the animation or stack
        /// delay coroutines.
        /// </summary>
        bool isAniStarted = false;
        /// <summary>
        /// Set by OnClick during the delay; OpenDelay opens the mailbox only if this is true, so a
        /// press without a click does nothing.
        /// </summary>
        bool IsOnClicked = false;
        /// <summary>
        /// Drops further taps while a gift claim is in flight; OnGetGift clears it when its request
        /// finishes.
        /// </summary>
        bool isTouched = false;

        public void Start()
        {
            ani = GetComponent<Animator>();
            CreateIndicator();
        }

        /// <summary>
        /// Press callback. On press-down it starts the animation, records this object as the latest
        /// touched one, clears any earlier click flag and starts the timer that may open the
        /// mailbox.
        /// </summary>
        public void OnPress(bool state)
        {
            if(Tutorial.Tutorial.Instance.IsEnable(this) == false)
            {
                return;
            }

            //편집모드일때 처리 끝
            if (Farm.Instance.EditModeMgr.IsOnEditMode())
            {
                return;
            }

            // Only press-down starts the sequence. A release (state false) is ignored, and so is a
            // press while a delay is already running.
            if (state && ani != null && isAniStarted == false)
            {
                ani.Play("Click");
                isAniStarted = true;
                IsOnClicked = false;
                // Recording the object lets OpenUIPrefab skip opening if another object is touched
                // during the delay.
                Farm.Instance.LatestTouchedObject = gameObject;
                StartCoroutine(OpenDelay());
                Sound.SoundManager.Instance.PlaySound("se087_tap_mailbox.ogg", Sound.SoundType.E_EFFECT_TYPE);
            }
        }

        /// <summary>
        /// Click callback. It applies the tutorial and edit-mode gates from OnPress, and also
        /// returns during a pelican delivery or a visit to a friend's farm. It then opens at once
        /// when there is no Animator, or flags the click for OpenDelay.
        /// </summary>
        public void OnClick()
        {
            if(Tutorial.Tutorial.Instance.IsEnable(this) == false)
            {
                return;
            }

            //편집모드일때 처리 끝
            if (Farm.Instance.EditModeMgr.IsOnEditMode())
            {
                return;
            }

            //펠리칸 배달 중이면 처리 끝
            if (Farm.Instance.pelican.IsDelivering)
            {
                return;
            }

            //친구의 농장에 방문 중일 때, 처리 끝
            if (User.Instance.IsVisiting)
            {
                return;
            }

            if (ani == null)
            {
                Open();
            }
            else
            {
                // With an Animator, OpenDelay does the opening once the delay ends and checks this
                // flag.
                IsOnClicked = true;
            }
        }

        /// <summary>
        /// Waits for duration, releases the press guard, and opens only if a click came in during
        /// the wait.
        /// </summary>
        IEnumerator OpenDelay()
        {
            yield return new WaitForSeconds(duration);
            isAniStarted = false;
            if (IsOnClicked)
            {
                OpenUIPrefab();
            }
        }

        void OpenUIPrefab()
        {
            // Opens only if no other object was touched after this press. Clearing the field makes
            // each press open at most once.
            if (gameObject == Farm.Instance.LatestTouchedObject)
            {
                Farm.Instance.LatestTouchedObject = null;
                Open();
            }
        }
        void Open()
        {
            //메일에 기프트 박스가 존재하는지 확인
            if (User.Instance.GiftBoxItem != null && User.Instance.GiftBoxItem.Count > 0)
            {
                // Pending gifts take priority over the post window, and isTouched ignores taps
                // until the claim coroutine resets it.
                if (isTouched)
                {
                    return;
                }
                isTouched = true;

                StartCoroutine(OnGetGift());
            }
            //열려있는 창이 없을 때만 Post창을 연다
            else if (UIManager.Instance.GetOpenUICount() == 0)
            {
                // A count of zero means no other window is open, so the post window does not open
                // over another UI.
                UIManager.Instance.Open<PostUI>();
            }

        }

        /// <summary>
        /// Gift Box 아이템 획득
        /// </summary>
        private IEnumerator OnGetGift()
        {
            var data = User.Instance.GiftBoxItem;
            if (data == null || data.Count <= 0)
            {
                yield break;
            }

            //위 코루틴 불리기 전에 Clear로 아이템을 날리면, 현재 String.Format에서 Null에러가 나므로 Copy.
            var copiedData = new List<Struct.DataInfo>();

            for (int i = 0; i < data.Count; i++)
            {
                copiedData.Add(new Struct.DataInfo
                {
                    ObjectType = data[i].ObjectType,
                    DataId = data[i].DataId,
                    Count = data[i].Count
                });
            }

            // The action carries this mailbox object. ActionHelper receives two delegates: the
            // first handles a successful response and the second handles a failure.
            var action = new GameAction.GiftBox.GiftBoxGetItemAction(User.Instance.Context);
            action.GameObject = gameObject;

            var helper = new Action.ActionHelper<Melvator.Response.ResponseBase>(action, false, false);
            yield return helper.StartCoroutine(response =>
                //성공시 실행 - 아이템 획득 팝업 띄우기
                {
                    var ui = UIManager.Instance.Open<UI.Medium.RewardReceiveUI>();
                    if (ui != null)
                    {
                        ui.Show(copiedData, "Reward.Title.Gift", "GiftReceive");
                    }
                    //우편함 active false 처리(다른 유저 탭 없음)
                    if(Farm.Instance.PostBox != null)
                    {
                        Farm.Instance.PostBox.SetActive(false);
                    }
                    return true;
                }, response =>
                //실패시 실행 - 실패 응답은 Invalid밖에 없음. (정상 수령대상이 아님 - Alert)
                {
                    // Only an Invalid result is handled here: it shows an alert and returns true.
                    // Any other result returns false.
                    if (helper.Response.Result == Types.ResultType.Invalid)
                    {
                        var ui = UIManager.Instance.Open<AlertUI>();
                        if (ui != null)
                        {
                            ui.Show(L.Get("Alert.Invalid"));
                        }
                        return true;
                    }

                    return false;
                }
            );

            // Reset after the request coroutine returns, on success or failure, so the mailbox can
            // be tapped again.
            isTouched = false;
        }

        /// <summary>
        /// Creates the indicator once, aimed at this mailbox with its icon hidden. If the prefab is
        /// missing, Indicator stays null.
        /// </summary>
        void CreateIndicator()
        {
            if (Indicator != null)
            {
                return;
            }

            GameObject prefab = Assets.Load<GameObject>("UI/Prefab/UI/RoadsideShopIndicator.prefab");
            if (prefab == null)
            {
                return;
            }

            GameObject newObject = Instantiate(prefab);
            Indicator = newObject.GetComponent<FacilityIndicator>();
            Indicator.Target = gameObject;
            Indicator.Icon.SetActive(false);
        }

        /// <summary>
        /// Shows or hides the indicator icon, and builds the indicator first if Start has not
        /// already done so.
        /// </summary>
        public void SetActiveIndicator(bool flag)
        {
            if (Indicator == null)
            {
                CreateIndicator();
            }

            if (Indicator.Icon != null)
            {
                Indicator.Icon.SetActive(flag);
            }
        }
    }
}
