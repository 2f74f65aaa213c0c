namespace Melvator.Struct
{
    /// <summary>
    /// 받은 선물 코인 하나. 받은 시각으로 새 코인이 왔는지 가린다.
    /// </summary>
    public class GiftCoinInfo
    {
        public long ReceivedAt { get; set; }
    }
}
