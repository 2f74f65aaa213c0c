namespace Melvator.Structure
{
    /// <summary>
    /// SDK 의 캐시 사용(UseCash) 결과: 사용 후 남은 캐시와 그 중 무료/유료 캐시.
    /// </summary>
    public class PaymentResult
    {
        public int currency;
        public int freeCurrency;
        public int paidCurrency;
    }
}
