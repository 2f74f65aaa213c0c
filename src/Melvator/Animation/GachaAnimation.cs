/*
 * Plays the gacha reveal: Init stores a single-item or multi-item callback, and StartAnimation
 * loads the prefab, pauses the main camera, starts every animator on "c01" and switches to the
 * prelude music. AnimationCheck then polls each frame: the first click or SetAnimSkipTrigger fires
 * every animator's "click" trigger, attaches a random ball, removes the blinking prompt and
 * changes the music, and later clicks fire "SkipAnimation". When the sphere reaches "c03" it
 * starts the GachaFadeOut tween, whose finish calls FinishAnimation to tear everything down,
 * resume the camera and invoke the stored callback.
 */
using UnityEngine;
using System.Collections;
using Melvator.Types;
using System.Collections.Generic;
using Melvator.Sound;
using Melvator.UnityUtils;
using Melvator.Log;
using Melvator.UI.Screen;


namespace Melvator.Animation
{
    public class GachaAnimation : MonoBehaviour {
        public delegate void DelegateFunc(string s, GachaBuyType type, int itemcount);
        public delegate void DelegateFuncMany(List<string> decoIds, GachaBuyType type, List<int> itemCounts);
        
        private DelegateFunc func;
        private string facilityId;
        private int Itemcount;

        private DelegateFuncMany funcMany;
        private List<string> decoIds;
        private List<int> itemCounts;
        private GachaBuyType type;

        private GameObject animObject;
        private Animator[] gachaAnimators;
        private TextMesh[] texts;
        private bool isGachaAnimWaiting;
        bool AnimSkipTrigger;
        Camera gachaAnimationCamera;
        AudioSource gachaAudio;

        GameObject GachaFadeOut;
        Animator CameraAnimator;
        Animator GachaAnimator;
        Animator ShpereAnimator;

        /// <summary>
        /// Lets UI code stand in for a mouse release; AnimationCheck consumes and clears the flag
        /// on its next frame, either leaving the waiting prompt or skipping ahead.
        /// </summary>
        public void SetAnimSkipTrigger(){
            AnimSkipTrigger = true;
        }

        /// <summary>
        /// Single-item setup; when both callbacks are set, FinishAnimation calls this one and not
        /// the multi-item one.
        /// </summary>
        public void Init(DelegateFunc func, string facilityId, GachaBuyType type, int itemcount)
        {
            this.func = func;
            this.facilityId = facilityId;
            this.Itemcount = itemcount;
            this.type = type;
        }

        /// <summary>
        /// Multi-item setup; the lists are kept by reference and handed unchanged to funcMany when
        /// the animation finishes.
        /// </summary>
        public void Init(DelegateFuncMany funcMany, List<string> decoIds, GachaBuyType type, List<int> itemCounts)
        {
            this.funcMany = funcMany;
            this.decoIds = decoIds;
            this.itemCounts = itemCounts;
            this.type = type;
        }

        /// <summary>
        /// Relies on LoadGachaAnimation having set animObject; if the prefab does not load,
        /// animObject stays null and the SetActive call below throws.
        /// </summary>
        public void StartAnimation()
        {
            LoadGachaAnimation();

            MainCamera.Instance.PauseCamera();

            animObject.SetActive(true);
            gachaAnimators = animObject.GetComponentsInChildren<Animator>();
            foreach (Animator animator in gachaAnimators)
            {
                // The camera used at teardown comes from the animator object named "camera";
                // FinishAnimation later removes the AudioSource from it.
                if (animator.gameObject.name == "camera")
                {
                    gachaAnimationCamera = animator.gameObject.GetComponentInChildren<MayaCamera_Converter>()._camera;
                }
                animator.Play("c01");
            }

            texts = animObject.GetComponentsInChildren<TextMesh>();
            // Every TextMesh in the prefab shows the prompt, and BlinkText toggles these same
            // objects until the first click destroys them.
            foreach (TextMesh text in texts)
                text.text = L.Get("Gacha.ClickToContinue");

            SoundManager.Instance.ChangeTemporaryBGM("bgm_f006_gacha_prelude.ogg", true, true);
            // Puts AnimationCheck in its waiting state, where only a click or the skip trigger
            // advances.
            isGachaAnimWaiting = true;

            // Keeps direct references to the three animators used by the skip branch and the end
            // check; that code expects all three to have been found by name.
            foreach (Animator gachaAnimator in gachaAnimators)
            {
                // 1. Gacha_Camera
                if ("camera" == gachaAnimator.name)
                {
                    CameraAnimator = gachaAnimator;
                }
                // 2. GachaAnimator
                else if ("gacha_01" == gachaAnimator.name)
                {
                    GachaAnimator = gachaAnimator;
                }
                // 3. ShperAnimator
                else if ("Sphere_c01" == gachaAnimator.name)
                {
                    ShpereAnimator = gachaAnimator;
                }

            }

            // Both coroutines run on this component, so destroying it stops them.
            StartCoroutine(AnimationCheck());
            StartCoroutine(BlinkText());
        }

        /// <summary>
        /// Instantiates the prefab inactive so StartAnimation can activate it after pausing the
        /// camera; returns without setting animObject when loading fails.
        /// </summary>
        void LoadGachaAnimation()
        {
            GameObject animHolder = Assets.Load<GameObject>("gacha_animation/" + "GachaAnim.prefab");
            if (animHolder == null)
                return;

            animObject = Instantiate(animHolder);

            if (animObject == null)
                return;

            animObject.SetActive(false);
        }

        IEnumerator AnimationCheck()
        {
            // GachaFadeOut is a scene object found by name and kept hidden until the end of the
            // sequence.
            GachaFadeOut = GameObject.Find("GachaFadeOut");
            // 디버그에는 체크 
            if (null != GachaFadeOut)
            {
                GachaFadeOut.SetActive(false);
            }


            // Runs once per frame through the yield at the bottom and leaves only after the sphere
            // reaches "c03".
            while (true)
            {
                // Click시 Start Animation
                if (isGachaAnimWaiting)
                {
                    // GetMouseButtonUp is true only on the frame the button is released, so one
                    // click acts once.
                    if (Input.GetMouseButtonUp(0) || AnimSkipTrigger)
                    {
                        AnimSkipTrigger = false;
                        foreach (Animator gachaAnimator in gachaAnimators)
                        {
                            gachaAnimator.SetTrigger("click");

                            // Sphere_c01
                            if (gachaAnimator.gameObject.name == "Sphere_c01")
                            {
                                // With status false, the index comes from Random.Range(0, 6),
                                // whose integer form excludes the upper bound, giving ball prefab
                                // 0 to 5.
                                bool status = false;
                                int randNum = 6;
                                if (!status)
                                {
                                    randNum = UnityEngine.Random.Range(0, 6);
                                }

                                GameObject ballObj = Assets.Load<GameObject>(string.Format("gacha_animation/GachaBall_{0}.prefab", randNum));

                                GameObject ball = Instantiate(ballObj);
                                // Parenting the ball to the sphere and zeroing its local position
                                // makes it follow the sphere's animation.
                                ball.transform.parent = gachaAnimator.transform;
                                ball.transform.localPosition = Vector3.zero;
                            }
                        }

                        foreach (TextMesh text in texts)
                            Destroy(text.gameObject);
                        // Nulling texts makes BlinkText end when it next wakes.
                        texts = null;

                        // Ends the looping prelude, then plays the main gacha track once.
                        SoundManager.Instance.StopTemporaryBGMAndContinueOriginal();
                        SoundManager.Instance.PlayBGMOnce("bgm_f007_gacha_bgm.ogg", true);
                        isGachaAnimWaiting = false;
                    }
                }
                else
                {
                    // 마우스 버튼 누르면 빨리 감기 기능 
                    if (Input.GetMouseButtonUp(0) || AnimSkipTrigger)
                    {
                        AnimSkipTrigger = false;


                        // All three animators are told to skip together so they stay in step.
                        CameraAnimator.SetTrigger("SkipAnimation");
                        GachaAnimator.SetTrigger("SkipAnimation");
                        ShpereAnimator.SetTrigger("SkipAnimation");
                    }



                    // Only layer 0 of the sphere animator is checked.
                    if (ShpereAnimator.GetCurrentAnimatorStateInfo(0).IsName("c03"))
                    {
                        // Waits until 0.3 seconds before the c03 clip ends so the fade overlaps
                        // its end; for a 2.0 s clip that is a 1.7 s wait.
                        yield return new WaitForSeconds(ShpereAnimator.GetCurrentAnimatorStateInfo(0).length - 0.3f);

                        if (null != GachaFadeOut)
                        {
                            GachaFadeOut.SetActive(true);

                            TweenAlpha tweenAlpha = GachaFadeOut.GetComponent<TweenAlpha>();
                            // FinishAnimation runs from the tween's finish callback; when
                            // GachaFadeOut is absent the loop still ends, but nothing in this loop
                            // calls FinishAnimation.
                            tweenAlpha.AddOnFinished(FinishAnimation);


                        }

                        break;
                    }
                }

                // Yielding 0 resumes the coroutine on the next frame.
                yield return 0;
            }

        }


        /// <summary>
        /// Reverses StartAnimation: shows the farm UI, destroys the animation objects, resumes the
        /// main camera, then reports the result through whichever callback Init stored.
        /// </summary>
        public void FinishAnimation()
        {
            GachaFadeOut.SetActive(false);

            FarmUI.Instance.Activation(true);
            // The AudioSource is removed from the animation camera's object before the whole
            // animation object is destroyed.
            Destroy(gachaAnimationCamera.gameObject.GetComponent<AudioSource>());
            Destroy(animObject);
            animObject = null;
            gachaAnimators = null;

            MainCamera.Instance.ResumeCamera();
            if (func != null)
            {
                func(facilityId, type, Itemcount);
            }else if (funcMany != null)
            {
                funcMany(decoIds, type, itemCounts);
            }
        }


        /// <summary>
        /// Toggles each prompt once per second, so each is visible for one second out of two.
        /// </summary>
        IEnumerator BlinkText()
        {
            while (true)
            {
                if (texts == null)
                    yield break;

                foreach (TextMesh tm in texts)
                    tm.gameObject.SetActive(!tm.gameObject.activeSelf);

                yield return new WaitForSeconds(1f);
            }
        }
        private void OnDestroy()
        {
            if (null != gachaAudio)
            {
                gachaAudio.Stop();
                gachaAudio = null;
            }
        }
    }
}
