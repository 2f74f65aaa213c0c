/*
 * Measures how long the water effect runs: the longest clip length among the controllers of all
 * Animators on this object and its children, or 0 when there are none.
 */
using UnityEngine;
using Melvator.Util;
using UnityEngine.UI;
using Melvator.Farm;

public class WaterEffect : MonoBehaviour {
	public float GetAnimationLongestLength()
	{
		float longestLength = 0.0f;

		Animator[] animators = GetComponentsInChildren<Animator>();
		if (null != animators &&
			0 < animators.Length)
		{
			foreach (Animator animator in animators)
			{
				foreach (var clip in animator.runtimeAnimatorController.animationClips)
				{
					if (longestLength < clip.length)
					{
						longestLength = clip.length;
					}
				}
			}
		}

		return longestLength;
	}
}
