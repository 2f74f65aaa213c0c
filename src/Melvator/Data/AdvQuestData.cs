/*
 * Master-data row for one errand mission level. It holds the id and level, the minimum and maximum
 * reward, and the largest requested count for each category: vegetables, processed food, fruit and
 * livestock products. It also carries two integer lists, Cntprobability and a point-lottery weight
 * list.
 */
using System.Collections.Generic;

namespace Melvator.Data
{
    /// <summary>
    /// マスタデータ　おつかいミッション情報
    /// </summary>
    public class AdvQuestData
    {
        #region ctor
        public AdvQuestData()
        {
            
        }
        #endregion

        public string Id{get; set;}                     //おつかいミッションＩＤ
        public int Level{get; set;}                     //おつかいミッションレベル
        public int MinReward{get; set;}                 //最低報酬金額
        public int MaxReward{get; set;}                 //最大報酬金額
        public List<int> Cntprobability{get; set;}
        public int VegetableMaxCount {get; set;}        //野菜最大要求数
        public int FoodMaxCount {get; set;}             //加工食品最大要求数
        public int FruitMaxCount {get; set;}            //果物最大要求数
        public int LivestockProductMaxCount {get; set;} //畜産品最大要求数
        public List<int> MelvatorPointWeight {get; set;}   //衛土ポイント抽選重み
    }
}
