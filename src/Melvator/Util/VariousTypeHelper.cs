/*
 * Looks up a data id in ConstData.Instance.VariousType and returns one field of its row: the main
 * type, the sub type, or the sub type value used as a reward-table index. Each method returns a
 * default (None or 0) when the id is null, empty or not in the table.
 */
using Melvator.Data;
using Melvator.Types;

namespace Melvator.Util
{
    /// <summary>
    /// 여러 종류 아이템(랜덤박스 등)의 분류를 VariousItemTypeData 에서 읽는다.
    /// </summary>
    public static class VariousTypeHelper
    {
        public static MainType GetMainType(string dataId)
        {
            VariousItemTypeData data;
            // The empty check runs first, so a null id is never used as a lookup key.
            if (string.IsNullOrEmpty(dataId) || !ConstData.Instance.VariousType.TryGetValue(dataId, out data))
            {
                return MainType.None;
            }
            return data.MainType;
        }

        public static SubType GetSubType(string dataId)
        {
            VariousItemTypeData data;
            if (string.IsNullOrEmpty(dataId) || !ConstData.Instance.VariousType.TryGetValue(dataId, out data))
            {
                return SubType.None;
            }
            return data.SubType;
        }

        /// <summary>
        /// 랜덤박스가 어떤 보상표(RandomBoxRewardData.LogicIdx)를 쓰는지.
        /// </summary>
        public static int GetLogicIdx(string dataId)
        {
            VariousItemTypeData data;
            if (string.IsNullOrEmpty(dataId) || !ConstData.Instance.VariousType.TryGetValue(dataId, out data))
            {
                return 0;
            }
            // The reward-table index is the row's SubTypeValue, so a stored 0 looks the same as an
            // unknown id.
            return data.SubTypeValue;
        }
    }
}
