/*
 * Animates a ring-shaped loading indicator. CreateSprites, run from the editor context menu, lays
 * out spriteCount copies of a template sprite on a circle. The Spin coroutine then replays each
 * copy's tweens in turn, so a highlight seems to travel round the ring. Play and Stop start and
 * stop that coroutine by its string name, and OnEnable starts it automatically when playAtStart is
 * set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Melvator.UI
{
    public class LoadingSpin : MonoBehaviour
    {
        public GameObject sprite;
        public List<GameObject> sprites = new List<GameObject>();
        [Range(4, 12)]
        public int spriteCount;
        [Range(0.1f, 10.0f)]
        public float spinDuration;
        [Range(1, 100)]
        public float circleRadius;
        public bool playAtStart;
        private int spinIndex = 0;   
        /// <summary>
        /// Both StartCoroutine and StopCoroutine use this name; stopping by name only affects
        /// coroutines that were started by name.
        /// </summary>
        private const string CoroutineSpin = "Spin";

        public void Play()
        {
            StartCoroutine(CoroutineSpin);
        }

        public void Stop()
        {
            StopCoroutine(CoroutineSpin);
        }

        void OnEnable()
        {
            if (playAtStart)
            {
                Play();
            }
        }

        /// <summary>
        /// One cycle round the ring takes spinDuration. Example: 1 second over 8 sprites triggers a
        /// sprite every 0.125 seconds, and each tween lasts the full second, so their animations
        /// overlap. spinIndex is kept across Stop and Play, so a restart continues from the same
        /// sprite. sprites must not be empty.
        /// </summary>
        IEnumerator Spin()
        {
            float interval = spinDuration / sprites.Count;
            while (true)
            {
                GameObject go = sprites[spinIndex];
                UITweener[] tweens = go.GetComponents<UITweener>();
                foreach (UITweener tween in tweens)
                {
                    tween.duration = spinDuration;
                    tween.ResetToBeginning();
                    tween.PlayForward();
                }
                spinIndex++;
                if (spinIndex == sprites.Count)
                    spinIndex = 0;
                yield return new WaitForSeconds(interval);
            }
        }

        [ContextMenu("Create Sprites")]
        void CreateSprites()
        {
            sprite.SetActive(false);
            foreach (GameObject go in sprites)
            {
                DestroyImmediate(go);
            }
            sprites.Clear();

            for (int i = 0; i < spriteCount; i++)
            {
                GameObject go = NGUITools.AddChild(gameObject, sprite);

                // Example with 8 sprites: the angles are 0, 45, and so on up to 315 degrees. They
                // are converted to radians to place each copy on a circle of circleRadius.
                float angle = ((360.0f / spriteCount) * i);
                float radAngle = (angle * Mathf.PI) / 180.0f;
                Vector3 position;
                position = new Vector3();
                position.x = circleRadius * Mathf.Cos(radAngle);
                position.y = circleRadius * Mathf.Sin(radAngle);
                
                // Turning the copy by angle - 90 points its local up direction outward from the
                // centre.
                go.transform.Rotate(0f, 0f, angle - 90.0f);
                go.transform.localPosition = position;
                go.SetActive(true);

                sprites.Add(go);

                UITweener[] tweens = go.GetComponents<UITweener>();
                foreach (UITweener tween in tweens)
                {
                    // Each copy's tweens are sampled at i/spriteCount, so the ring starts out
                    // staggered.
                    tween.Sample(((float)i / spriteCount), false);
                }
            }
            // Reversed so that Spin visits the sprites in the opposite order to the one they were
            // placed in.
            sprites.Reverse();
        }
    }
}
