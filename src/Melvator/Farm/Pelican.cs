/*
 * Drives the pelican that delivers gift boxes: Delivery starts the fly animation, shows a message
 * over Post and marks a delivery in progress with the box not yet openable, SetPostBox places the
 * post box on the farm and makes it openable again, and EndOfDelivering clears the delivering
 * flag.
 */
using UnityEngine;
using Melvator.Sound;
using Melvator.UI.Screen;
using Melvator.UI.FloatingUI;
using Melvator.UI;

namespace Melvator.Farm
{
    public class Pelican : MonoBehaviour
    {
        public Animator animator;
        public bool IsDelivering;
        public bool IsPossibleToOpen;
        public GameObject Post;

        private void Start()
        {
            IsDelivering = false;
            IsPossibleToOpen = true;
        }

        public void Delivery()
        {
            animator.SetTrigger("fly");
            FloatingMessage.Create(L.Get("FloatingMsg.BuyGiftBox", true), Post);
            IsDelivering = true;
            IsPossibleToOpen = false;
        }

        protected void OnPress(bool state)
        {
            if (!state) { return; }

            // Range(0, 100) on ints yields 0 to 99, so about one press in ten plays the rarer
            // sound.
            int treand = UnityEngine.Random.Range(0, 100);
            if (treand < 10)
                SoundManager.Instance.PlaySound("se090_tap_pelikan_2.ogg", SoundType.E_EFFECT_TYPE, null, defaultVolume: 1.0f, isLooping: false, isUI: true);
            else
                SoundManager.Instance.PlaySound("se089_tap_pelikan_1.ogg", SoundType.E_EFFECT_TYPE, null, defaultVolume: 1.0f, isLooping: false, isUI: true);
        }

        public void SetPostBox()
        {
            Farm.Instance.SetPostBox();
            IsPossibleToOpen = true;
        }

        public void EndOfDelivering()
        {
            IsDelivering = false;
        }
    }
}
