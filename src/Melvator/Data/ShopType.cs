namespace Melvator.Data
{
    /// <summary>
    /// 상점 종류. 농장 상점의 탭 순서와 같다.
    /// </summary>
    public enum ShopType
    {
        Facility = 0,
        Livestock = 1,
        FruitTree = 2,
        Melvator = 3,
        UseDeco = 4,
        Deco = 5,
        RoadFence = 6,
        FacilitySpecial = 7,
        Scroll = 8,
        NonSale = 9,
    }
}
