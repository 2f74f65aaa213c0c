namespace Melvator.UnityUtils
{
    /// <summary>
    /// 다건 URLLoader. 리스트일 경우 여기.
    /// </summary>
    /// <typeparam name="TResponse">응답Response 객체</typeparam>
    public class URLLoader<TResponse> : URLLoader
    {
        /// <summary>
        /// 결과 리스트
        /// </summary>
        public TResponse response;

        public URLLoader(Melvator.GameAction.ActionBase action) : base(action)
        {
        }

        /// <summary>
        /// 배열 형태의 Json을 객체화함.
        /// </summary>
        public override void Decode()
        {
            this.response = SolJSON.Convert.JsonConverter.ToObject<TResponse>(this.RawResult);
            base.response = this.response as Melvator.Response.ResponseBase;
        }
    }
}
