/*
 * Builds each of the three sprite names from the character id or from the enum's number, and shows
 * the emotion and icon sprites only when that number is not zero.
 */
using UnityEngine;

using Melvator.Types;

namespace Melvator.UI.Screen
{
    /// <summary>
    /// 스토리에 나오는 NPC 그림과 표정, 아이콘.
    /// </summary>
    public class StoryNpc : MonoBehaviour
    {
        public UISprite Character;
        public UISprite Emotion;
        public UISprite Icon;

        public void Show(string characterId, StoryEmotionType emotion, StoryIconType icon)
        {
            Character.spriteName = string.Format("story_npc_{0}", characterId);

            // 0 은 표정/아이콘 없음
            Emotion.gameObject.SetActive((int)emotion != 0);
            // The name is set even while the sprite is hidden, so emotion 0 still names
            // story_emotion_0.
            Emotion.spriteName = string.Format("story_emotion_{0}", (int)emotion);
            Icon.gameObject.SetActive((int)icon != 0);
            Icon.spriteName = string.Format("story_icon_{0}", (int)icon);
        }
    }
}
