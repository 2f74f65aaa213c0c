namespace Melvator.UnityUtils
{
    /// <summary>
    /// 코루틴에서 자주 쓰는 float 값.
    /// </summary>
    public static class FloatConstants
    {
        public const float Zero = 0f;
        public const float One = 1f;
    }
}
