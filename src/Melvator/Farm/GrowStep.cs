namespace Melvator.Farm
{
    /// <summary>
    /// 밭 작물이 자란 단계. Empty 보다 크면 작물이 보인다.
    /// </summary>
    public enum GrowStep
    {
        Invalid = -1,
        Empty = 0,
        Seed,
        Growing,
        Finish,
    }
}
