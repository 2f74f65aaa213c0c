namespace Melvator.Farm.Unit
{
    /// <summary>
    /// 가축 한 마리의 2D 캐릭터. 자기가 사는 우리(OwnerCage)를 기억한다.
    /// </summary>
    public class LivestockUnit : FarmUnit2D
    {
        public Cage OwnerCage;
    }
}
