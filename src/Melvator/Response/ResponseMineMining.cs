/*
 * Mining response that adds a list of produced jewel ids to the base result fields.
 */
using System.Collections.Generic;
using Melvator.Context;
using Melvator.Types;

namespace Melvator.Response
{
	/// <summary>
	/// GameServer `Mine_Mining` 응답 클래스
	/// </summary>
	public class ResponseMineMining : ResponseBase
	{
		public ResponseMineMining() : base() 
		{
		}

		/// <summary>
        /// 보석 생산 결과
        /// </summary>
        public List<string> ProduceJewel { get; set; }
	}
}
