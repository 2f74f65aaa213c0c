namespace Melvator.Struct
{
    /// <summary>
    /// 노점 슬롯에 올릴 판매 내용: 아이템, 가진 수, 팔 수량과 가격, 광고 여부.
    /// </summary>
    public class UserShopSlotData
    {
        public UserShopSlotData() {}

        public string ItemId { get; set; }
        public int OwnCount { get; set; }
        public int Quantity { get; set; }
        public int Price { get; set; }
        public bool IsAdvertise { get; set; }
    }
}
