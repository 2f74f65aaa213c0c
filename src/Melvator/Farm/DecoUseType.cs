namespace Melvator.Farm
{
    /// <summary>
    /// 멜베이터가 장식을 쓰는 방식. 장식 안의 자리 오브젝트 이름이 이 값의 이름으로 시작하고,
    /// 그 자리에서 같은 이름의 애니메이션을 한다. 쓸 자리가 없으면 None.
    /// </summary>
    public enum DecoUseType
    {
        IdleA,
        IdleB,
        IdleC,
        IdleD,
        None,
    }
}
