/*
 * Master-data rows for fixed board-quest tasks. Each row keeps its item requirements as
 * "dataId,count" strings, and TrimMaterialListStr parses them on demand into FixTaskInfo objects.
 */
using System;
using System.Collections.Generic;

using Melvator.Helper;
using Melvator.Types;

namespace Melvator.Data {
	/// <summary>
	/// クエスト固定系難易度マスタ
	/// </summary>
	public class FixTaskInfo {
		public string DataId { get; set; }//データId
		public int Count { get; set; } //数量
	}

	public class BoardQuestFixTaskData {
		public string Level { get; set; } //レベル
		public string Slot { get; set; } //スロット番号
		public int GameMoneyValue { get; set; } //ゲームマネー固定報酬
		public int ExpValue { get; set; } //経験値固定報酬

		public List<string> FixTaskInfoStr { get; set; }//固定任務アイテム情報
		public List<FixTaskInfo> FixTaskInfoList { get; set; }//固定任務アイテム情報

		/// <summary>
		/// 必要素材一覧文字配列をリストへ分解
		/// </summary>
		public void TrimMaterialListStr()
		{
			if( FixTaskInfoList == null )
			{
				FixTaskInfoList = new List<FixTaskInfo>();
			}

			// Clears any list left by an earlier call, so calling this again does not append
			// duplicates.
			if( FixTaskInfoList.Count != 0 )
			{
				FixTaskInfoList.Clear();
			}

			for( int i = 0; i < FixTaskInfoStr.Count; ++i )
			{
				// An empty entry appends a null marker and stops parsing, so any later strings are
				// ignored.
				if( string.IsNullOrEmpty( FixTaskInfoStr[i] ) )
				{
					FixTaskInfoList.Add( null );
					break;
				}
				string[] materialParams = FixTaskInfoStr[i].Split( new char[]{','} );
				// Only exactly two comma-separated parts are accepted; for example, "A01,3" gives
				// DataId A01 and Count 3. Any other shape also ends the list with a null marker.
				if( materialParams == null || materialParams.Length != 2 )
				{
					FixTaskInfoList.Add( null );
					break;
				}

				FixTaskInfo task = new FixTaskInfo();
				task.DataId = materialParams[ 0 ];
				// int.Parse throws a FormatException when the count part is not an integer.
				task.Count = int.Parse( materialParams[ 1 ] );

				FixTaskInfoList.Add( task );
			}
		}
	}
}
