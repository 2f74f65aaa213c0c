/*
 * Static helpers over user data: recognising NPC user ids, totalling roadside shop slots, and
 * applying received help requests to fruit trees. A help request is written both to the user's
 * facility table and to the matching facility object on the farm scene.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Melvator.Data;
using Melvator.Struct;
using Melvator.Farm;
using Melvator.Model;

namespace Melvator.Util
{
    public class Helper
    {
        public Helper()
        {

        }

        /// <summary>
        /// NPCのユーザーIDかどうか判定する.
        /// </summary>
        public static bool IsNPCUserId(string UserId)
        {
            // 受け取ったIDが空の場合はfalse
            if (string.IsNullOrEmpty(UserId))
            {
                return false;
            }

            // 農場NPC一覧から検索
            return ConstData.Instance.FarmNpc.ContainsKey(UserId);
        }

        /// <summary>
        /// ユーザーの路上ショップの最大スロット数
        /// </summary>
        public static int TotalUserShopSlot(Schema.UserSchema user)
        {
            // Each RoadsideShop key is read as a slot count. The largest key whose Level the user
            // reaches becomes levelSlot, and separately the largest key whose FriendsCount the
            // follow count reaches becomes the follow expansion, so tiers replace one another
            // instead of adding up.
            var levelSlot = 0;
            var MaxFriendsExpand = 0;

            foreach (var scheme in ConstData.Instance.RoadsideShop)
            {
                var lvRequired = 0;
                // Keys that are not integers are ignored.
                if (!int.TryParse(scheme.Key, out lvRequired))
                {
                    continue;
                }

                if ((int)user.Info.Level >= scheme.Value.Level)
                {
                    levelSlot = Math.Max(levelSlot, lvRequired);
                }
                if (scheme.Value.FriendsCount > 0 && user.FollowCount >= scheme.Value.FriendsCount)
                {
                    MaxFriendsExpand = Math.Max(MaxFriendsExpand, lvRequired);
                }
            }

            var freeSlot = SettingData.GetSettingValueAsInteger("RoadSideShopDefaultSlotCount", 5);
            // This method only raises the stored follow expansion and never lowers it, so losing
            // followers does not take slots back. For example, default 5, levelSlot 2, follow
            // expansion 1 and UserShopExpand 0 total 8 slots.
            user.UserShopExpandByFollow = Math.Max(user.UserShopExpandByFollow, MaxFriendsExpand);

            // 初期配置のスロット + レベルに応じたスロット + 友達数に応じたスロット + パック購入によらない購入スロット + パック購入スロット(他カウンターが増えても共通で使われる)
            return freeSlot + levelSlot + user.UserShopExpandByFollow + user.UserShopExpand;
        }

        /// <summary>
        /// お手伝い依頼処理
        /// </summary>
        public static void ReviveHelpRequest(Schema.UserSchema user, List<UserHelpRequestInfo> helpRequests)
        {
            // Acts only on facility requests for fruit trees at or above their max level that have
            // not received help yet. The request must also name a requester and match an item
            // whose FacilityId is the tree's DataId; any other request is skipped.
            foreach (var request in helpRequests)
            {
                // 求めているヘルプが施設か
                if (request.HelpRequestType != HelpRequestType.Facility)
                {
                    continue;
                }
                if (string.IsNullOrEmpty(request.HelpParamValue))
                {
                    continue;
                }
                // 施設IDのユーザー施設情報取得
                FacilityModel treeModel = null;
                if (!user.Facility.TryGetValue(request.HelpParamValue, out treeModel))
                {
                    continue;
                }
                // 施設がくだものの木か
                var maxLevel = treeModel.GetFruitTreeMaxLevel();
                if (treeModel.Level < maxLevel)
                {
                    continue;
                }
                // ヘルプ待ちか
                if (treeModel.HelpReceived > 0)
                {
                    continue;
                }
                // ヘルプを出したユーザーIDが空はエラー
                if (string.IsNullOrEmpty(request.UserId))
                {
                    continue;
                }

                var itemData = ConstData.Instance.Item.Find(x => treeModel.DataId.Equals(x.FacilityId));
                if (itemData == null)
                {
                    continue;
                }

                // FruitTreeの情報書き換え
                treeModel.HelpReceived++;
                treeModel.HelperUid = request.UserId;
                // Writes the changed model back under the request's facility id.
                user.Facility[request.HelpParamValue] = treeModel;

                // Farm上の施設情報を書き換え
                if (!Farm.Farm.Instance.Terrain.Facilities.ContainsKey(request.HelpParamValue) || Farm.Farm.Instance.Terrain.Facilities[request.HelpParamValue] == null)
                {
                    continue;
                }

                var facility = Farm.Farm.Instance.Terrain.Facilities[request.HelpParamValue];
                // The scene object receives the same model, and its FruitTree component then
                // redraws its indicator.
                facility.UpdateModel(treeModel);
                facility.GetComponent<FruitTree>().SetIndicator();
            }
        }
    }
}
