using Melvator.Types;

namespace Melvator.Util
{
    /// <summary>
    /// 진행 상태를 이름으로 가리키는 상수.
    /// </summary>
    public static class Status
    {
        public static class Tutorial
        {
            public enum Step
            {
                /// <summary>
                /// 첫 생산품을 만드는 튜토리얼 단계. 이 단계를 지나야 생산 완료 알림을 예약한다.
                /// </summary>
                PortionShippingA = TutorialStep.ProduceChickenFeed,
            }
        }
    }
}
