namespace Melvator.Types
{
    /// <summary>
    /// 현재 교역 대상자의 타입을 나타낸다.
    /// </summary>
    public enum TraderType
    {
        Sender = 0,
        Receiver = 1,
    }
}
