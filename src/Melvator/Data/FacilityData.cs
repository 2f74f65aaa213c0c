using System.Collections.Generic;

using Melvator.Types;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Log;

namespace Melvator.Data
{
    /// <summary>
    /// マスタデータ　施設
    /// </summary>
    public class FacilityData
    {
        public FacilityData()
        {
            
        }

        #region MEMBER
        /// <summary>
        /// 施設マスタＩＤ
        /// </summary>
        public string Id {get; set;}

        /// <summary>
        /// 施設タイプ
        /// </summary>
        public FacilityType Type {get; set;}

        /// <summary>
        /// 装飾可能なランク
        /// </summary>
        public Deco_Rank Rank {get; set;}

        /// <summary>
        /// 元となったデコタイプetc
        /// </summary>
        public DecoType DecoType {get; set;}

        /// <summary>
		/// データベースやサーバの管理を簡単にするためのタイプ
        /// </summary>
        public int DecoWarehouseType {get; set;}
		/// <summary>
		/// アプリケーション側の管理を簡単にする表示区分
        /// </summary>
		public int CatalogType {get; set;}

        public FactoryTrackType Track { get; set; }

        public int MoveLevel { get; set; }
        public int RotateLevel { get; set; }
        
        /// <summary>
        ///このアイテムの建設にかかる時間 秒
        /// </summary>
        public int BuildTime {get; set;}
		//以下アイテム処理系

		/// <summary>
		/// 設置時の広さ 横
		/// </summary>
		public int ColSize { get; set;}

		/// <summary>
		/// 設置時の広さ 奥行き
		/// </summary>
		public int RowSize { get; set;}

		/// <summary>
		/// 建物高さ
		/// </summary>
		public int Height { get; set;}
        
        /// <summary>
        ///施設パラメータプロパティ
        /// </summary>
        public List<int> IntParams { get; set; }

        /// <summary>
        ///施設パラメータプロパティ
        /// </summary>
        public List<string> StrParams { get; set; }

        /// <summary>
        ///ギフト送信が可能か
		///99 appstoreへの申請も考慮して0にしておく
        /// </summary>
        public int EnablePresent {get; set;}

        /// <summary>
		/// 施設ギフトの種類
        /// </summary>
		public ItemGiftType GiftType{get;set;}

		/// <summary>
		///施設が利用可能か、削除するときに、利用可否を設定可能とする
        /// </summary>
		public int IsEnable { get; set;}

        /// <summary>
        ///ハッピーセウント発動会数上限
        ///-1は無限回
        /// </summary>
		public int HappySecondTouchLimitCnt{get;set;}

        /// <summary>
        /// 施設売却時の緑ポイント
        /// 売却した施設のデコレベル×GreenPointが緑ポイントとして付与される
        /// </summary>
        public int GreenPoint { get; set; }
        #endregion
    }
}
