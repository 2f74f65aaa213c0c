/*
 * Picks the next feed item for a melvator queue. CreateItem weighs every item with a positive
 * MelvatorFeedWeight whose UnlockLevel the user's level meets, leaves out items with the same
 * FacilityId as prevItemId, and returns the pick as a one-unit Item DataInfo. An empty prevItemId
 * removes the facility filter; an unknown one makes it return null.
 */
namespace Melvator.Helper
{
    using Melvator.Data;
    using Melvator.Model;
    using Melvator.Schema;
    using Melvator.Struct;
    using Melvator.Types;
    using Melvator.Util;

    public static class QltonsHelper
    {
        public static DataInfo CreateItem(UserSchema user, string prevItemId)
        {
            ItemData prevItemData = null;
            if (!string.IsNullOrEmpty(prevItemId))
            {
                // An unknown previous id returns null before any selection takes place.
                if (!ConstData.Instance.Item.TryGetValue(prevItemId, out prevItemData))
                {
                    return null;
                }
            }

            WeightedSelector<string> selector = new WeightedSelector<string>(user);
            foreach (var item in ConstData.Instance.Item)
            {
                ItemData itemData = item.Value;
                if (itemData == null)
                {
                    continue;
                }

                // 飼料でないもの、解放されてないものはスキップ
                if (itemData.MelvatorFeedWeight <= 0 || (int)(user.Info.Level) < itemData.UnlockLevel)
                {
                    continue;
                }

                // 前回の飼料と同じ施設のものはスキップ
                if (prevItemData != null && itemData.FacilityId == prevItemData.FacilityId)
                {
                    // Keeps two items from one facility from following each other in the queue.
                    continue;
                }

                selector.Add(itemData.Id, itemData.MelvatorFeedWeight);
            }

            string feedItemId = selector.Select();

            return new DataInfo { ObjectType = ObjectType.Item, DataId = feedItemId, Count = 1 };
        }
    }
}
