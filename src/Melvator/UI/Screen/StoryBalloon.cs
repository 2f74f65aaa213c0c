using UnityEngine;

using Melvator.Types;
using Melvator.UnityUtils;

namespace Melvator.UI.Screen
{
    /// <summary>
    /// 스토리 말풍선. 글자를 한 자씩 보여주고, 누르면 글자를 다 보여주거나 다음 스토리로 넘어간다.
    /// </summary>
    public class StoryBalloon : MonoBehaviour
    {
        public ProgressLabel progressLabel;
        /// <summary>
        /// 말풍선 바탕 (모양은 StoryBalloonType 번호)
        /// </summary>
        public UISprite Bg;
        public GameObject LeftTail;
        public GameObject RightTail;

        StoryUI ui;

        public void ShowLeft(StoryUI ui, string text, StoryBalloonType type)
        {
            Show(ui, text, type, true);
        }

        public void ShowRight(StoryUI ui, string text, StoryBalloonType type)
        {
            Show(ui, text, type, false);
        }

        void Show(StoryUI ui, string text, StoryBalloonType type, bool isLeft)
        {
            this.ui = ui;
            Bg.spriteName = string.Format("story_balloon_{0}", (int)type);
            LeftTail.SetActive(isLeft);
            RightTail.SetActive(!isLeft);
            progressLabel.Show(text);
        }

        /// <summary>
        /// 이전 말풍선을 위로 밀어 올린다.
        /// </summary>
        public void SlideUp(Vector3 from, Vector3 to)
        {
            transform.localPosition = from;
            TweenPosition.Begin(gameObject, 0.2f, to);
        }

        /// <summary>
        /// 글자가 나오는 중이면 다 보여주고, 다 나왔으면 다음 스토리로.
        /// </summary>
        public void OnClickBalloon()
        {
            if (!progressLabel.IsComplete)
            {
                progressLabel.skip = true;
                return;
            }

            ui.Next();
        }

        void OnClick()
        {
            OnClickBalloon();
        }
    }
}
