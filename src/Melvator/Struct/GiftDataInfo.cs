using Melvator.Types;

namespace Melvator.Struct
{
    /// <summary>
    /// 선물로 주고받는 것: 무엇(아이템, 시설 등)을 몇 개.
    /// </summary>
    public class GiftDataInfo : DataInfo
    {
        public ItemGiftType ItemGiftType { get; set; }
    }
}
