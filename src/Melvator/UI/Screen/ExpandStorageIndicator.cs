/*
 * Mirrors a facility indicator's icon horizontally unless its facility is rotated. Start caches
 * the Facility from Target and the UISprite from Icon, then calls Flip. Flip is public so it can
 * be re-run later, and it relies on both cached components having been found.
 */
using UnityEngine;

using Melvator.Farm;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.UI.Screen
{
    public class ExpandStorageIndicator : FacilityIndicator
    {
        /// <summary>
        /// The facility.
        /// </summary>
        private Facility facility;

        /// <summary>
        /// The sprite.
        /// </summary>
        private UISprite sprite;

        /// <summary>
        /// Start this instance.
        /// </summary>
        private void Start()
        {
            if (null != this.Target)
            {
                facility = this.Target.GetComponent<Facility>();
            }

            if (null != this.Icon)
            {
                sprite = this.Icon.GetComponent<UISprite>();
            }

            this.Flip();
        }

        /// <summary>
        /// 左右対象反転を実施.
        /// </summary>
        public void Flip()
        {
            // A rotated facility shows the sprite as drawn; an unrotated one shows it mirrored.
            sprite.flip = facility.IsRotate ? UIBasicSprite.Flip.Nothing : UIBasicSprite.Flip.Horizontally;
        }
    }
}
