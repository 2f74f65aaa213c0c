/*
 * Master-data row that pairs an errand reward id and a maximum level with a random-box data id and
 * its selection weight.
 */
namespace Melvator.Data
{
    /// <summary>
    /// マスタデータ　おつかいミッション報酬数
    /// </summary>
    public class AdvRewardData
    {
        #region ctor
        public AdvRewardData()
        {
            
        }
        #endregion

        public string Id{get; set;}                   //おつかいミッション報酬数ＩＤ
        public int MaxLevel{get; set;}                 //レベル
        public string DataId{get; set;}               //ランダムボックス種別
        public int Weight{get; set;}                  //重み
    }
}
