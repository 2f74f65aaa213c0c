namespace Melvator.Types
{
    /// <summary>
    /// 우체통의 타입을 나타낸다.
    /// </summary>
    public enum PrivateBoardType
    {
        Normal = 0,
        Secret = 1,
        Notice = 2,
    }
}
