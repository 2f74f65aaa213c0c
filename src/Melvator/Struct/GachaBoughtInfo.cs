/*
 * Stores gacha purchase progress: collected decoration ids grouped by rarity, a count of collected
 * types, three per-rarity flags and a peak counter. Init builds empty state only when both
 * collections are null. Clear resets the counters and flags and keeps the dictionary's keys.
 */
using System.Collections.Generic;

namespace Melvator.Struct
{
    /// <summary>
    /// 가챠 구매 정보
    /// </summary>
    public class GachaBoughtInfo
    {
        public int GatherDecoTypeCount { get; set; }

        public Dictionary<Types.RarityType, List<string>> GatherDecoIds { get; set; }

        public List<bool> CheckAllGetRarityTypes { get; set; } 

        public int CurPeakCount { get; set; }

        public const int GachaDecoSlotCount = 10;

        /// <summary>
        /// If only one of the two collections is null, Init changes nothing.
        /// </summary>
        public void Init()
        {
            if (CheckAllGetRarityTypes == null && GatherDecoIds == null)
            {
                CurPeakCount = 0;
                GatherDecoTypeCount = 0;
                GatherDecoIds = new Dictionary<Types.RarityType, List<string>>();
                CheckAllGetRarityTypes = new List<bool>();
                // Adds three flags, all false.
                for (int index = 0; index < 3; index++)
                {
                    CheckAllGetRarityTypes.Add(false);
                }
            }
        }
        
        /// <summary>
        /// List sizes are kept: the flags turn false, and each rarity list is emptied but stays in
        /// the dictionary. Every list value must be non-null.
        /// </summary>
        public void Clear()
        {
            CurPeakCount = 0;
            GatherDecoTypeCount = 0;

            if (CheckAllGetRarityTypes != null)
            {
                for (int index = 0; index < CheckAllGetRarityTypes.Count; index++)
                {
                    CheckAllGetRarityTypes[index] = false;
                }
            }

            if (GatherDecoIds != null)
            {
                foreach (KeyValuePair<Types.RarityType, List<string>> kv in GatherDecoIds)
                {
                    kv.Value.Clear();
                }
            }
        }
    }
}
