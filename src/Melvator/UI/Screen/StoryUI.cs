/*
 * Story dialog player. Show stores a starting id, an optional prefab and a callback, then calls
 * Next. Each Next looks up the current StoryData, slides earlier balloons up, adds a balloon on
 * the speaking side and moves storyId to data.Next. An empty or unknown id, or any missing piece,
 * closes the window: Close restores the BGM and runs the callback, or opens the prefab if there is
 * no callback. A 0.4 s busy window limits how fast the story advances, and a coroutine shows a tap
 * hint once a balloon's text is complete and has been on screen for a set time. When the public
 * Story dictionary is set, it is checked before the constant tables.
 */
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

using Melvator.Types;
using Melvator.Data;
using Melvator.UI;
using Melvator.GameEvent;
using Melvator.Sound;

namespace Melvator.UI.Screen
{
    /// <summary>
    /// 스토리 재생 UI
    /// </summary>
    public class StoryUI : UIBase
    {
        /// <summary>
        /// NPC 이미지
        /// </summary>
        public StoryNpc LeftNpc;
        /// <summary>
        /// NPC 이미지
        /// </summary>
        public StoryNpc RightNpc;
        /// <summary>
        /// 스킵 버튼
        /// </summary>
        public UIButton BtnSkip;
        /// <summary>
        /// 스토리 말풍선 표시 영역
        /// </summary>
        public UIScrollView View;
        /// <summary>
        /// 표시할 말풍선
        /// </summary>
        public GameObject BalloonPrefab;

        /// <summary>
        /// Hint shown on the newest balloon after its text finishes; it may be null, in which case
        /// no hint is shown.
        /// </summary>
        public InduceStoryUIClick InduceClickUI;


        /// <summary>
        /// 표시한 말풍선
        /// </summary>
        Stack<StoryBalloon> balloons = new Stack<StoryBalloon>();
        /// <summary>
        /// Close runs callback if it is set; callbackPrefab is opened only when callback is null.
        /// </summary>
        EventDelegate callback = null;
        GameObject callbackPrefab = null;
        /// <summary>
        /// Newest balloon. WaitShowClickPoint compares against it and stops once a newer balloon
        /// replaces it.
        /// </summary>
        StoryBalloon CurStoryBalloon = null;
        
        /// <summary>
        /// Id of the entry the next call to Next will show; an empty id ends the story.
        /// </summary>
        string storyId = string.Empty;
        bool isBusy = false;
        /// <summary>
        /// Seconds to wait before the hint appears, read from settings with a default of 3.
        /// </summary>
        int InduceClickPointUIWaitTime = 0;
        /// <summary>
        /// Incremented for each balloon so that newer balloons draw above older ones.
        /// </summary>
        int depth = 0;

        //임시변수
        public Dictionary<string, StoryData> Story = null;


        public void Start()
        {
            InduceClickPointUIWaitTime = SettingData.GetSettingValueAsInteger("InduceStoryUIClickWaitTime", 3);

            if(null != InduceClickUI)
            {
                InduceClickUI.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// 스토리 UI 표시
        /// </summary>
        /// <param name="storyId">표시할 스토리 ID</param>
        public void Show(string storyId)
        {
            // The shorter overloads pass a null prefab, a null callback and an enabled skip
            // button.
            Show(storyId, null, null);
        }
        /// <summary>
        /// 스토리 UI 표시
        /// </summary>
        /// <param name="storyId">표시할 스토리 ID</param>
        /// <param name="prefab">끝내고 표시할 UI</param>
        public void Show(string storyId, GameObject prefab)
        {
            Show(storyId, prefab, null);
        }
        /// <summary>
        /// 스토리 UI 표시
        /// </summary>
        /// <param name="storyId">표시할 스토리 ID</param>
        /// <param name="prefab">끝내고 표시할 UI</param>
        /// <param name="callback">끝났을 때 호출하는 콜백</param>
        public void Show(string storyId, GameObject prefab, EventDelegate callback)
        {
            Show(storyId, prefab, callback, true);
        }
        /// <summary>
        /// 스토리 UI 표시
        /// </summary>
        /// <param name="storyId">표시할 스토리 ID</param>
        /// <param name="prefab">끝내고 표시할 UI</param>
        /// <param name="callback">끝났을 때 호출하는 콜백</param>
        /// <param name="skipEnable">스킵 가능 유무</param>
        public void Show(string storyId, GameObject prefab, EventDelegate callback, bool skipEnable)
        {
            // The template stays inactive; each balloon is an activated copy of it.
            BalloonPrefab.SetActive(false);
            this.storyId = storyId;
            this.callbackPrefab = prefab;
            this.callback = callback;

            // Clears any busy window so the first entry appears at once.
            this.isBusy = false;

            // OnClick also checks this button's active state, so skipEnable = false turns off
            // tap-to-advance as well.
            BtnSkip.gameObject.SetActive(skipEnable);
            Next();
        }
        /// <summary>
        /// 백버튼으로 닫지 않는다.
        /// </summary>
        public override void OnBackBtn()
        {
        }
        /// <summary>
        /// 스토리 UI 닫기
        /// </summary>
        public void Close()
        {
            // Restores the BGM, closes the window and drops the Story table before handing control
            // to the callback or the prefab.
            Sound.SoundManager.Instance.StopTemporaryBGMAndContinueOriginal();

            UIManager.Instance.Close(this);
            //임시변수 제거
            Story = null;

            if (callback != null)
            {
                callback.Execute();
            }
            else if (callbackPrefab != null)
            {
                UIManager.Instance.Open(callbackPrefab);
            }
        }
        /// <summary>
        /// 다음 스토리 표시
        /// </summary>
        public void Next()
        {
            // An empty id means the previous entry had no Next, so the story ends here.
            if (string.IsNullOrEmpty (storyId)) 
            {
                Close ();
                return;
            }

            // Lookup order is the caller's Story table, then ConstData.Story, then TutorialStory;
            // an id found in none of them closes the window.
            StoryData data = null;
            //임시코드
            if (Story != null && Story.ContainsKey(storyId))
            {
                data = Story[storyId];
            }
            else if (ConstData.Instance.Story.ContainsKey(storyId))
            {
                data = ConstData.Instance.Story[storyId];
            }
            else if(ConstData.Instance.TutorialStory.ContainsKey(storyId))
            {
                data = ConstData.Instance.TutorialStory[storyId];
            }
            else 
            {
                Close();
                return;
            }

            // The busy check comes after the lookup, so a throttled tap leaves storyId unchanged
            // and can simply be repeated.
            if (isBusy == true)
            {
                return;
            }

            if (View == null) 
            {
                Close ();
                return;
            }

            View.transform.position = Vector3.zero;

            // Starts the 0.4 s lock before the new balloon is built.
            StartCoroutine(Busy());

            //이전 말풍선들을 위로 보낸다
            int idx = 0;
            // A Stack is enumerated from the newest balloon, so the newest moves from 0 to 260 and
            // each older one sits one step higher; the third-newest, for example, moves from 520
            // to 780.
            foreach (var prevBalloon in balloons)
            {
                if (prevBalloon == null)
                {
                    continue;
                }

                prevBalloon.SlideUp(new Vector3(0, 260 * idx, 0), new Vector3(0, 260 * (idx + 1), 0));
                ++idx;
            }

            if (BalloonPrefab == null) 
            {
                Close ();
                return;
            }

            //새로운 말풍선 생성
            var go = NGUITools.AddChild(View.gameObject, BalloonPrefab);
            if (go == null) 
            {
                Close ();
                return;
            }

            go.SetActive(true);
            var widget = go.GetComponent<UIWidget>();
            if (widget == null) 
            {
                Close ();
                return;
            }
            // Depth then increases, so successive balloons get depths 0, 1, 2 and so on.
            widget.depth = this.depth;
            this.depth++;
            var balloon = go.GetComponent<StoryBalloon>();
            CurStoryBalloon = balloon;
            // Starts the hint watcher for this balloon; older watchers stop once CurStoryBalloon
            // changes.
            StartCoroutine(WaitShowClickPoint(CurStoryBalloon));

            //왼쪽 말풍선 생성 처리
            bool isLeftExists = !string.IsNullOrEmpty(data.CharacterIdLeft);
            if (LeftNpc != null)
            {
                // An NPC image shows whenever its character id is set, but the balloon goes only
                // to the side named by Talker.
                LeftNpc.gameObject.SetActive(isLeftExists);
                if (isLeftExists && data.Talker == StoryPositionType.Left)
                {
                    LeftNpc.Show(data.CharacterIdLeft, data.Emotion, data.Icon);
                    if (balloon != null && balloons != null)
                    {
                        balloon.ShowLeft(this, L.Get(data.Id), data.Balloon);
                        // Only balloons that are actually shown are pushed, so a balloon whose
                        // side matches no talker stays out of the slide stack.
                        balloons.Push(balloon);
                    }
                }
            }

            //오른쪽 말풍선 생성 처리
            bool isRightExists = !string.IsNullOrEmpty(data.CharacterIdRight);
            if (RightNpc != null)
            {
                RightNpc.gameObject.SetActive(isRightExists);
                if (isRightExists && data.Talker == StoryPositionType.Right)
                {
                    RightNpc.Show(data.CharacterIdRight, data.Emotion, data.Icon);

                    if (balloon != null && balloons != null)
                    {
                        balloon.ShowRight(this, L.Get(data.Id), data.Balloon);
                        balloons.Push(balloon);
                    }
                }
            }

            // Closes only if nothing has been pushed yet; a later entry with no matching talker
            // still advances the story.
            if (balloons == null || balloons.Count == 0) 
            {
                Close ();
                return;
            }

            //다음 ID 설정
            storyId = data.Next;
        }

        /// <summary>
        /// Taps advance the story only while the skip button is active.
        /// </summary>
        void OnClick()
        {
            if (this.BtnSkip.gameObject.activeSelf == false)
            {
                return;
            }

            this.Next();
        }

        /// <summary>
        /// While isBusy is set, Next returns without showing anything for 0.4 s.
        /// </summary>
        private IEnumerator Busy()
        {
            this.isBusy = true;
            yield return new WaitForSeconds(0.4f);
            this.isBusy = false;
        }

        /// <summary>
        /// Checks every frame until the balloon's text is skipped or complete, waits
        /// InduceClickPointUIWaitTime seconds and then shows the hint on it. It stops without
        /// showing the hint as soon as a newer balloon has taken its place.
        /// </summary>
        IEnumerator WaitShowClickPoint(StoryBalloon curballoon)
        {
            if (null == InduceClickUI || null == curballoon)
            {
                yield break;
            }

            StoryBalloon CurBalloon = curballoon;
            while (true)
            {
                if (false == CurStoryBalloon.Equals(CurBalloon))
                {
                    yield break;
                }

                if (CurStoryBalloon.progressLabel.skip
                    || CurStoryBalloon.progressLabel.IsComplete)
                {
                    yield return new WaitForSeconds(InduceClickPointUIWaitTime);
                    if (false == CurStoryBalloon.Equals(CurBalloon))
                    {
                        yield break;
                    }
                    InduceClickUI.Show(CurStoryBalloon.gameObject);
                    yield break;
                }
                yield return null;
            }
        }

        /// <summary>
        /// 유도 UI가 활성화 상태에서 말풍선을 터치할 경우 처리
        /// </summary>
        public void OnClickCurrentBalloon()
        {
            // Passes a tap on the hint to the current balloon's own click handler.
            CurStoryBalloon.OnClickBalloon();
        }
    }
}
