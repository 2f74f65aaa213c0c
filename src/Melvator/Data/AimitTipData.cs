/*
 * Picks a dialogue text key and an animation key from the AimitTip table held by ConstData.
 * GetTextKeyAndAnimKey makes two weighted draws with WeightedSelector, looks the table up twice
 * along the way, and then makes a uniform draw with RandomHelper for the text number.
 * GetIntroTextKey only makes the uniform draw, for the introduction row. Both return null when a
 * table lookup misses.
 */
using System.Collections.Generic;
using Melvator.Schema;
using Melvator.Util;
using Melvator.Helper;

namespace Melvator.Data
{
    /// <summary>
    /// マスタデータ　ターゲット動作にてセリフを揃えるなどの調整を行うデータ
    /// </summary>

    public class AimitTipData
    {
        public string Id { get; set; }

        /// <summary>
        /// 旧基盤を考慮してCountはそのまま
        /// key, value = アニメーション番号(数値化したAimitTipType), アニメーション名
        /// あとはCSV上の流れでキャラのセリフが登録されるAimit.x.y
        /// </summary>
        public int Count { get; set; }
        public List<int> TypeWeight { get; set; }
        public List<int> AnimWeight { get; set; }

        public static string GetTextKeyAndAnimKey(AimitTipType type, out string animKey)
        {
            animKey = string.Empty;
            AimitTipData data;
            string keyString = ((int)type).ToString();
            if (ConstData.Instance.AimitTip.TryGetValue(keyString, out data) == false)
            {
                return null;
            }            

            WeightedSelector<int> weightTip = new WeightedSelector<int>();
            for (int i = 0; i < data.TypeWeight.Count; i++)
            {
                // Type choices are 1-based. With TypeWeight [0, 5], the first choice never wins
                // and tipType is always 2.
                weightTip.Add(i + 1, data.TypeWeight[i]);
            }
            int tipType = weightTip.Select();
            // 文字列の取得
            string tipTypeName = tipType.ToString();
            // The drawn number is the key of a second row, and that row replaces data. AnimWeight
            // and Count below therefore come from this row, not from the row found by type.
            if (ConstData.Instance.AimitTip.TryGetValue(tipTypeName, out data) == false)
            {
                return null;
            }
            // モーションの取得
            WeightedSelector<int> weightAnim = new WeightedSelector<int>();
            for (int i = 0; i < data.AnimWeight.Count; i++)
            {
                // Animation choices are 0-based. Index 0, and any index above 2, leave animKey
                // empty.
                weightAnim.Add(i, data.AnimWeight[i]);
            }
            int anim = weightAnim.Select();
            switch (anim)
            {
                case 0:
                    animKey = string.Empty;
                    break;
                case 1:
                    animKey = "Action0";
                    break;
                case 2:
                    animKey = "Action1";
                    break;
                default:
                    break;
            }
            // テキストの取得
            int textIndex = RandomHelper.Instance.Next(0, data.Count) + 1;
            // RandomWrapper.Next(0, Count) returns 0..Count-1, so textIndex runs from 1 to Count;
            // a Count of 0 or 1 gives 1. The enum is formatted by its name when that name is
            // defined, giving for example "Aimit.{name}.3".
            return string.Format("Aimit.{0}.{1}", (AimitTipType)tipType, textIndex);
        }

        public static string GetIntroTextKey()
        {
            AimitTipData data;
            string keyString = ((int)AimitTipType.Introduction).ToString();
            if (ConstData.Instance.AimitTip.TryGetValue(keyString, out data) == false)
            {
                return null;
            }
            // テキストの取得
            int textIndex = RandomHelper.Instance.Next(0, data.Count) + 1;

            // Uses the same 1..Count text number as above, placed under the fixed Intro segment.
            return string.Format("Aimit.Intro.{0}", textIndex);
        }
    }
}
