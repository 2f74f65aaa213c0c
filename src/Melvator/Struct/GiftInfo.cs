namespace Melvator.Struct
{
    /// <summary>
    /// 선물함에 든 선물 하나: 보낸 이, 글, 보낸 시각과 받은 여부.
    /// </summary>
    public class GiftInfo
    {
        public string Uid { get; set; }
        public string Name { get; set; }
        public string Message { get; set; }
        public long CreatedAt { get; set; }
        public GiftType GiftType { get; set; }
        public bool IsReceived { get; set; }
        public GiftDataInfo GiftData { get; set; }
        public UserPartInfo UserInfo { get; set; }
    }
}
