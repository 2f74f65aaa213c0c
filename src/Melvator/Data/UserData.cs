/*
 * Master-data rows for a new player's starting state. UserInitData gives the starting level, game
 * money, cash and items. PlayerData gives a level, experience, bonus items, bonus facility ids
 * with their counts, and a list of unlocked content kept as a single string.
 */
using System.Collections.Generic;

namespace Melvator.Data
{
    /// <summary>
    /// 初期アイテム用
    /// </summary>
	public class UserInitData
	{
		#region ctor
		public UserInitData()
		{
			
		}
		#endregion
		#region MEMBERINIT
		public int NewUserType{get;set; }                          //注意：テンプレート向け。鈴に操作と意味。通常プレイでは一切使用しないでください
		public int Level { get; set;}                              //プレイヤーレベル
		public int GameMoney  { get; set;}                         //ゲームマネー
		public int Cash  { get; set;}                              //キャッシュ
		public List<CountData> Items  { get; set;}                 //初期アイテム
		#endregion
	}

    /// <summary>
    /// プレイヤーボーナス定義
    /// </summary>
    public class PlayerData
    {
        public PlayerData()
        {
            
        }
        #region MEMBER
        public int Level {get;set;}                         //初期レベル
        public int Exp {get;set;}                           //初期経験値
        public List<CountData> BonusItems {get; set;}       //積むのと売ります以外なので
        public List<string> BonusFacilityIds {get; set;}    //施設
		/// <summary>
		/// The facility counts are held as strings, not integers, alongside BonusFacilityIds.
		/// </summary>
		public List<string> BonusFacilityCnt {get; set;}	//施設数
        public string UnLockContentList {get; set;}         //解放コンテンツリスト
        #endregion
    }
}
