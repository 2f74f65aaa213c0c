namespace Melvator.Types
{
    /// <summary>
    /// 랭킹 타입을 나타낸다.
    /// </summary>
    public enum RankShowType
    {
        NoScore = 0,
        Percent = 1,
        Count = 2,
    }
}
