/*
 * Weighted random choice over items added with integer weights, kept in insertion order in a list.
 * Select and SelectMultiple draw a number in 1..sum of weights, then walk the list adding up
 * weights until the running total reaches that number. The draw comes from the per-thread
 * RandomHelper generator, or from the user's RandomNext when the selector is built with a
 * UserSchema. That user-based form also reorders the list for some client versions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvator.Util;
using Melvator.Schema;

namespace Melvator.Helper
{
    /// <summary>
    /// 選択確率(weight)付きの任意の要素から選択
    /// </summary>
    public class WeightedSelector<T>
    {
        private List<KeyValuePair<T, int>> _weightDict;
        private Random _random;

        private UserSchema user = null;

        /// <summary>
        /// user をつけると、Qltonの採掘時のみ有効なはず
        /// </summary>
        public WeightedSelector()
        {
            _weightDict = new List<KeyValuePair<T, int>>();
            _random = RandomHelper.Instance;
        }

        /// <summary>
        /// With a user, every draw goes through user.RandomNext and _random is left unset.
        /// </summary>
        public WeightedSelector(UserSchema user)
        {
            _weightDict = new List<KeyValuePair<T, int>>();
            this.user = user;
        }

        /// <summary>
        /// 指定オブジェクトを重み付きでリストへ追加
        /// </summary>
        /// <param name="item"></param>
        /// <param name="weight"></param>
        public void Add(T item, int weight)
        {
            // Duplicate items are kept as separate entries, which raises that item's overall
            // chance in Select.
            var keyValue = new KeyValuePair<T, int>(item, weight);
            _weightDict.Add(keyValue);
        }

        public int GetCount()
        {
            if (_weightDict == null)
            {
                return -1;
            }

            return _weightDict.Count;
        }

        /// <summary>
        /// 重み合計値取得
        /// </summary>
        /// <returns></returns>
        private int CalcWeightSum()
        {
            var sum = 0;
            foreach (var dataPair in _weightDict)
            {
                sum += dataPair.Value;
            }

            return sum;
        }

        /// <summary>
        /// 重み付きで要素を取得
        /// </summary>
        /// <returns></returns>
        public T Select()
        {
            int sum = CalcWeightSum();

            int curValue = 0;
            int rnd = 1;
            // A sum of 0 or 1 skips the random call and uses 1. For example, weights A=3 and B=1
            // give a sum of 4: draws 1 to 3 pick A, and 4 picks B. With no entries, or with every
            // weight 0, the running total never reaches the draw and default(T) is returned.
            if (sum > 1)
            {
                rnd = user != null ? user.RandomNext(1, sum + 1) : _random.Next(1, sum + 1);
            }

            // For these users the list is sorted by key text followed by weight text and stored
            // back, so the pick no longer depends on insertion order. The draw above was taken
            // before sorting; only the walk order changes.
            if (user != null && user.ClientVersion > 11314)
            {
                _weightDict = _weightDict.OrderBy(x => x.Key.ToString() + x.Value.ToString()).ToList();
            }

            foreach (var dataPair in _weightDict)
            {
                curValue += dataPair.Value;
                if (rnd <= curValue)
                {
                    return dataPair.Key;
                }
            }

            return default(T);
        }

        /// <summary>
        /// 重み付きで要素を複数取得
        /// </summary>
        /// <returns></returns>
        public List<T> SelectMultiple(int count)
        {
            // A count of 0 or less returns null, not an empty list.
            if (count <= 0)
            {
                return null;
            }

            var sum = CalcWeightSum();
            // Draws are without replacement. Each pick removes its weight from sum and is skipped
            // in later walks, so the next draw covers only the remaining items. For example, with
            // A=2, B=1 and count 2, a draw of 3 picks B, sum drops to 2, and the next draw in 1..2
            // lands on A.
            if (sum <= 1)
            {
                sum = 1;            // 選択肢が一つしかないときのために重みを1にしておく
            }
            List<T> list = new List<T>();

            for (int i = 0; i < count; i++)
            {
                var curValue = 0;
                var rnd = 1;

                if (sum > 1)
                {
                    rnd = user != null ? user.RandomNext(1, sum + 1) : _random.Next(1, sum + 1);
                }

                foreach (var dataPair in _weightDict)
                {
                    // Contains compares by equality, so once an item is chosen, every entry with
                    // an equal key is skipped. When count exceeds the number of distinct items,
                    // later draws find nothing and the list comes back shorter than count.
                    if (list.Contains(dataPair.Key))
                    {
                        continue;           // すでに選択されたものは探索を行わない
                    }

                    curValue += dataPair.Value;
                    if (rnd <= curValue)
                    {
                        sum -= dataPair.Value;
                        list.Add(dataPair.Key);
                        break;
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 特定の要素の除外
        /// </summary>
        /// <param name="item"></param>
        public void Remove(T item)
        {
            // Removes only the first entry whose key equals item.
            KeyValuePair<T, int> removePair;
            removePair = default(KeyValuePair<T, int>);

            foreach (var dataPair in _weightDict)
            {
                if (dataPair.Key.Equals(item))
                {
                    removePair = dataPair;
                    break;
                }
            }

            if (_weightDict.Contains(removePair))
            {
                _weightDict.Remove(removePair);
            }
        }
    }
}
