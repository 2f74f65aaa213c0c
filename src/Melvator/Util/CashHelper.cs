/*
 * Holds the enums that tag cash spending and free-cash earning, and a static slot for the one
 * CashHelper implementation that performs them. Init must be called with a concrete subclass
 * before GetHelper returns anything but null. The subclass supplies the checking, spending and
 * earning logic. GenereateOrderId is a standalone static utility that builds an order string from
 * its inputs, the UTC time, a random number and part of an MD5 digest.
 */
using Melvator.Context;
using Melvator.Farm;
using Melvator.Schema;
using System;
using System.Security.Cryptography;
using System.Text;
using Logger = Melvator.Analytics.Logger;

namespace Melvator.Util {
    public abstract class CashHelper {
        //! NOTE: 사용하시는 모든곳에서 CashType을 enum 타입(FreeCashEarnType, CashSpendType)으로 임의로 사용중이라서
        // 지금 바로 ObscuredEnum으로 변환할 수 없습니다.
        // 수정을 원하실경우, 모든 Melvator.Util.CashHelper의 사용처를 확인해야 합니다.

        public enum CashSpendType
        {
            /// <summary>
            /// Only the first member has an explicit value. The others count up from it, so
            /// inserting a member anywhere but the end renumbers every member after it.
            /// </summary>
            BOARDQUEST_INST_COMP = 0,
            BOARDQUEST_REFRESH,
            BRIDGE_INST_COMP,
            FACILITY_INST_COMP,
            FACILITY_UPGRADE_INST_COMP,
            FACTORY_SLOT_BUY,
            FACTORY_INST_COMP,
            FIELD_INST_COMP,
            ROADSIDESHOP_ADV_INST_COMP,
            ROADSIDESHOP_SLOT_EMPTY,
            LIVESTOCK_INST_COMP,
            GACHA_BUY,
            RECOMMAND_BUY,
            SHOP_EXTEND,
            BUY_RESOURCE,
            BUY_RESOURCE_LANDEXPAND,
            BUY_RESOURCE_WAREHOUSE,
            BAZAAR_REFRESH,
            BAZAAR_CATALOG_BUY,
            BAZAAR_BUY,
            BAZAAR_BUY_FACILITY,
            HAPPYSECONDS_BUY,
            ADV_INST_COMP,
            ADV_INST_COMP_REPAIR,
            FACILITY_BUY,
            FACILITY_DECO_BUY,
            BUY_RESOURCE_LOGGING,
            BUY_RESOURCE_GAMEMONEY,
            FARM_BRIDGE_REPAIR,
            GACHA_BUY_MANY,
            AD_REFRESH,
            MELVATOR_INST_FULL_ENERGY,
            MELVATOR_INST_FULL_EXP,
            MINE_INST_COMP_REPAIR,
            MARKET_BUY_SLOT,
            MARKET_REFRESH,
            TREASURE_BOX_GET,
            NPC_QUEST_REPAIR,
            NPC_QUEST_INST_CALL,
            BASICOBJ_INST_REPAIR,
            MELVATOR_INST_ACTION_WAIT_COMPLETE,
        }

        //! NOTE: 사용하시는 모든곳에서 CashType을 enum 타입(FreeCashEarnType, CashSpendType)으로 임의로 사용중이라서
        // 지금 바로 ObscuredEnum으로 변환할 수 없습니다.
        // 수정을 원하실경우, 모든 Melvator.Util.CashHelper의 사용처를 확인해야 합니다.

        public enum FreeCashEarnType
        {
            /// <summary>
            /// Also numbered implicitly from 0, so the same rule holds: add new members only at the
            /// end.
            /// </summary>
            TEST = 0, // 테스트에 사용, 어디에도 사용하지 않음(코인 업데이트)
            CHEAT_CASH,
            USER_INIT, // 사용자 초기화 (최초 가입시)
            HARVEST_REWARD,
            ACHIEVEMENT,
            GIFTCOIN_BOX,
            GIFT, // 선물
            MINI_BOTTLE,
            INVITATION_SEND,
            INVITATION_RECEIVE,
            ADV_BONUS,
            LOGIN_REWARD,
            MELVATOR_REWARD,
            MELVATOR_ACTION_REWARD,
            UNDO,
            WATCH_ADS,
            TREASURE_BOX_GET,
            NPC_QUEST_REWARD,
        }

        /// <summary>
        /// Process-wide and replaced by each Init call. It stays null until the first call.
        /// </summary>
        private static CashHelper Instance;
        /// <summary>
        /// Each method returns a bool telling the caller whether the operation went through. The
        /// semantics are set by the subclass passed to Init.
        /// </summary>
        public abstract bool CheckCash(UserSchema user, int amount);
        public abstract bool SpendCash(BaseSessionContext appContext, int amount, CashSpendType spendType);
        public abstract bool SpendCash(BaseSessionContext appContext, int amount, CashSpendType spendType, string logInfo);
        public abstract bool EarnCash(BaseSessionContext appContext, int amount, FreeCashEarnType earnFreeCashType, string productIdExtension = null);

        /// <summary>
        /// Protected, so instances come only from subclasses that are then registered through Init.
        /// </summary>
        protected CashHelper() { }

        /// <summary>
        /// Returns null if Init has not been called yet.
        /// </summary>
        public static CashHelper GetHelper() { return Instance; }
        public static void Init(CashHelper helper) { Instance = helper; }

        /// <summary>
        /// Builds type:userid:amount:productName:time:random, where time is UTC in yyMMdd_HHmmss
        /// form and random falls in 10000 to 99998, because Next excludes the upper bound. It then
        /// hashes that text with MD5 and appends the first 6 digest bytes as 12 lowercase hex
        /// characters, with no separator after the random number. The readable prefix is kept, and
        /// the result is that prefix plus the 12 hex characters.
        /// </summary>
        public static string GenereateOrderId(string userid, string type, int amount, string productName) {
            string now = Timer.UtcNow().ToString("yyMMdd_HHmmss");
            StringBuilder sb = new StringBuilder();
            System.Random random = new System.Random();
            sb.AppendFormat("{0}:{1}:{2}:{3}:{4}:{5}", type, userid, amount, productName, now, random.Next(10000, 99999));
            using (var md5 = MD5.Create()) {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(sb.ToString()));
                // md5 해시의 앞 6바이트를 16진수로 뒤에 덧붙임.
                int hashCount = Math.Min(6, hash.Length);
                for (int i = 0; i < hashCount; i++) {
                    sb.Append(hash[i].ToString("x2"));
                }
            }
            return sb.ToString();
        }
    }
}
