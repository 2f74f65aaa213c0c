namespace Melvator.Struct
{
    /// <summary>
    /// 신규 유저 이벤트의 진행: 몇 번째 미션인지, 그 미션의 진행 수, 다 마쳤는지, 서버가 정한 끝나는 시각.
    /// </summary>
    public class EventNewbieInfo
    {
        public int Step { get; set; }
        public int Count { get; set; }
        public bool IsCompleted { get; set; }
        public long EndAt { get; set; }
    }
}
