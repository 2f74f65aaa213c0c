/*
 * Carries two board quest extras: a list of item ids and one quest model. Both stay null until
 * assigned, since there is no constructor.
 */
using System.Collections.Generic;
using Melvator.Model;

namespace Melvator.Struct
{
	/// <summary>
	/// 掲示板クエストの補助情報: レベルアップで新しく作れるようになったアイテム(次の注文に優先して出す)と、
	/// 納品したクエストのまだ受け取っていない報酬(Aimitが運んでくる)
	/// </summary>
	public class BoardQuestAuxiliaryInfo
	{
		public List<string> NewItems { get; set; }
		public BoardQuestModel Reward { get; set; }
	}
}
