using UnityEngine;

namespace Melvator.Util
{
    /// <summary>
    /// Outline colors of button labels, for the enabled and the disabled button of each button color.
    /// </summary>
    public static class ConstButtonColor
    {
        public static readonly Color labelOutlineEnabledYellow = new Color(187f / 255f, 92f / 255f, 0f / 255f);
        public static readonly Color labelOutlineDisabledYellow = new Color(231f / 255f, 181f / 255f, 133f / 255f);
        public static readonly Color labelOutlineEnabledGreen = new Color(38f / 255f, 107f / 255f, 0f / 255f);
        public static readonly Color labelOutlineDisabledGreen = new Color(150f / 255f, 190f / 255f, 130f / 255f);
    }
}
