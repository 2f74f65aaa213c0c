namespace Melvator.Struct
{
    /// <summary>
    /// 진행 중인 이벤트의 회차와 단계. IsStateFirst 는 이 회차의 이 단계를 처음 보는지를 기기에 남긴 값으로 정한다.
    /// </summary>
    public class EventInfo
    {
        public int Number { get; set; }
        public EventState State { get; set; }
        public bool IsStateFirst { get; set; }
    }
}
