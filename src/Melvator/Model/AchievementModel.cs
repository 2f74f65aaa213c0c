namespace Melvator.Model
{
    using System.Collections.Generic;

    /// <summary>
    /// 업적 하나의 진행: 모인 횟수, 달성한 단계, 단계별 보상 수령 여부
    /// </summary>
    public class AchievementModel
    {
        public AchievementModel()
        {
            this.Collected = new List<bool>();
        }

        public int Count { get; set; }

        public int Level { get; set; }

        public List<bool> Collected { get; set; }
    }
}
