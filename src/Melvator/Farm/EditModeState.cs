namespace Melvator.Farm
{
    /// <summary>
    /// 편집 모드의 종류: 시설과 장식을 옮기는 모드, 바닥(잔디)을 까는 모드.
    /// </summary>
    public enum EditModeState
    {
        LandScape,
        Floor,
    }
}
