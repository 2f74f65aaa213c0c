namespace Melvator.Response
{
    using Melvator.Struct;

    /// <summary>
    /// action reward response.
    /// </summary>
    public class ResponseMelvatorReward : ResponseBase
    {
        public ResponseMelvatorReward()
        {
        }

        /// <summary>
        /// 増えた経験値量.
        /// </summary>
        public int Exp { get; set; }

        /// <summary>
        /// 消費したエネルギー量.
        /// </summary>
        public int Energy { get; set; }

        /// <summary>
        /// 獲得アイテム情報.
        /// </summary>
        public DataInfo Reward { get; set; }
    }
}
