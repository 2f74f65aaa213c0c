namespace Melvator.Farm
{
    /// <summary>
    /// UIFacility 를 단 시설 프리팹의 종류. 누르면 열 화면을 정한다.
    /// </summary>
    public enum PrefabUIType
    {
        BoardQuest = 0,
        RoadsideShop,
        Pamphlet,
        AdvDock,
        AdvBreakDock,
        AdvAirship,
        AdvRankBoard,
        Ads,
        NpcQuest,
    }
}
