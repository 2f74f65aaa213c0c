using System;

namespace Melvator.UnityUtils
{
    /// <summary>
    /// 공통 URLLoader.
    /// 단일/다건 URLLoader 구분 용도.
    /// </summary>
    public abstract class AbstractUrlLoader
    {
        /// <summary>
        /// 현재까지 요청 완료함?
        /// </summary>
        public bool IsCompleted { get; set; }


        /// <summary>
        /// 성공했음?
        /// </summary>
        public bool IsSuccess
        {
            get { return NetworkException == null; }
        }

        /// <summary>
        /// 생 결과.
        /// </summary>
        public string RawResult { get; set; }

        /// <summary>
        /// 완료시 호출될 액션.
        /// </summary>
        public System.Action OnComplete { get; set; }

        /// <summary>
        /// 핸들링된 Exception.
        /// </summary>
        public System.Exception NetworkException { get; set; }

        /// <summary>
        /// 실패시 재시도 횟수.
        /// </summary>
        public int RetryCount = 0;


        /// <summary>
        /// 서브클래스 구현필요.
        /// </summary>
        public abstract string GetURL();


        /// <summary>
        /// 서브클래스 구현필요.
        /// </summary>
        public abstract void ParseResponse(string rawResult);
    }
}
