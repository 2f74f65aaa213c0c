/*
 * Master-data row for a cash-shop discount. It names the product and item the discount applies to
 * and gives the discount percentage, the chance it triggers and how many minutes it lasts. It also
 * sets how many times it may trigger per target, whether that limit carries over, a condition
 * expression string and an enabled flag.
 */
using System;

using Melvator.Types;

namespace Melvator.Data
{
	/// <summary>
	/// マスタデータ　キャッシュショップでの割引情報
	/// </summary>
	public class CashDiscountData
	{
		#region ctor
		public CashDiscountData()
		{
			
		}
		#endregion

        public int Id {get; set;}                   //キャッシュディスカウントID
        public string ProductId { get; set; }		//プロダクトID
        public string TitleKey { get; set; }        //商品キー
        
		public ObjectType Type { get; set; }        //オブジェクトタイプ
		public string DataId { get; set; }          //商品データID
		public int Count { get; set; }              //数量
        
		public int Discount { get; set; }           //%割引
		public int Probability { get; set; }        //割引が発動する確率
		public int Duration { get; set; }           //割引が継続する時間(単位分)
		public int Recurrence { get; set; }         //ターゲットへの発動可能回数
		
		public bool GlobalRecurrence { get; set; }  //true:次顧以降も回数制限を適応、false:次顧以降は回数制限が無い
		public string Condition { get; set; }       //発動条件を数値評価する式

		public bool Enabled { get; set; }           //true:抽選対象有効、false：抽選対象外
	}
}
