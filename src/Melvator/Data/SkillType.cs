namespace Melvator.Data
{
    /// <summary>
    /// 멜베이터(큘톤) 스킬 종류. 작업 보상으로 무엇을 얻는지 정한다.
    /// </summary>
    public enum SkillType
    {
        // 장애물 제거 재료
        ItemObstacle = 0,
        // 땅 확장 재료
        ItemLand = 1,
        // 창고 확장 재료
        ItemStorage = 2,
        // 진행 중인 퀘스트에 필요한 아이템
        ItemNeed = 3,
        // 땅 + 창고 확장 재료
        ItemLS = 4,
        // 장애물 + 땅 + 창고 확장 재료
        ItemOLS = 5,
        // 모험
        Adv = 6,
    }
}
