namespace Melvator.Farm
{
    /// <summary>
    /// 2D 유닛(가축)의 애니메이션 상태. 이름이 FarmUnit2D.PlayAni 의 키가 된다.
    /// </summary>
    public enum StateType
    {
        Idle1 = 0,
        Idle2,
        Walk,
        Hungry,
    }
}
