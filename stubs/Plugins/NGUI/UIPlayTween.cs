// Stand-in for NGUI's UIPlayTween: plays the tweens of its object forward when the object is clicked.
using UnityEngine;

public class UIPlayTween : MonoBehaviour
{
    void OnClick()
    {
        if (!enabled) return;
        foreach (UITweener tween in GetComponents<UITweener>()) tween.PlayForward();
    }
}
