/*
 * Buys resources with cash in two passes. The first pass prices each requested data id and adds it
 * to a running total. Any bad count, missing price or int overflow rejects the whole request
 * before anything is charged. A single SpendCash call then charges the total. The second pass
 * grants each entry: ids found in ConstData.Instance.Currency become currency, and all others
 * become items. Materials is filled through the constructor or through AddResource before Execute
 * runs.
 */
using System.Collections.Generic;
using Melvator.Attribute;
using Melvator.Network;
using Melvator.Data;
using Melvator.Log;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Util;
using Melvator.Types;
using Melvator.Context;

namespace Melvator.GameAction.User
{
    /// <summary>
    /// 유저 화폐나 아이템을 구매
    /// </summary>
    [ActionInfoAttribute(
        type: RequestType.Buy_Resource,
        responseType: typeof(ResponseBase))]
    public class BuyResourceAction : ActionBase
    {
        /// <summary>
        /// 화폐/아이템의 구매 정보
        /// </summary>
        public Dictionary<string, int> Materials { get; set; }
        /// <summary>
        /// 구매 사유
        /// </summary>
        public string Reason { get; set; }


        /// <summary>
        /// The materials dictionary is kept as the caller passed it, so entries added later through
        /// AddResource go into the same instance.
        /// </summary>
        public BuyResourceAction(BaseSessionContext context, Dictionary<string, int> materials, string reason = null) : base(context)
        {
            Materials = materials;

            Reason = reason;
        }
        /// <summary>
        /// 구매를 실행
        /// </summary>
        /// <returns>구매 처리 결과</returns>
        public override ResponseBase Execute()
        {
            ResponseBase response = new ResponseBase();

            //리스트가 없다면 Invalid
            if (Materials == null)
            {
                // Returning a ResultType where a ResponseBase is expected relies on an implicit
                // conversion to ResponseBase, and every early exit in this method uses it.
                return ResultType.Invalid;
            }

            // The first loop over Materials only computes and validates prices; no user state
            // changes until every entry has passed.
            int spendCash = 0;
            // Starts as the generic spend type and is overwritten for each item entry whose type
            // matches a case below, so with several matching entries the last one decides the type
            // sent to SpendCash.
            CashHelper.CashSpendType type = CashHelper.CashSpendType.BUY_RESOURCE;
            // Ends up as the last key iterated, so a purchase of several entries is charged under
            // one id.
            string itemId = string.Empty;
            //반복문을 돌면서 지불할 다이아 계산
            foreach (KeyValuePair<string, int> material in Materials)
            {
                string dataId    = material.Key;
                int count        = material.Value;
                CurrencyData currency = null;
                ItemData   item  = null;
                int price = 0;

                // A zero or negative count aborts the whole purchase, not just this entry, and
                // nothing has been spent yet.
                if (count <= 0)
                {
                    Logger.Instance.LogErrorFormat("BuyResourceAction", "Invalid count: itemId[{0}] count[{1}]", dataId, count);

                    return ResultType.Invalid;
                }

                // 게임 머니의 경우 ConstData에 없으므로 따로 뺌
                if (dataId == "10100000")
                {
                    // The id 10100000 is priced through Calculator.GameMoneyToCashValue instead of
                    // a ConstData lookup, and it is tested before the item table.
                    price = Calculator.GameMoneyToCashValue(count);
                }
                else if (ConstData.Instance.Item.TryGetValue(dataId, out item))
                {
                    // Multiplying in long keeps InstantCash * count from wrapping. For example,
                    // InstantCash 3 and count 5 give 15, while a product above int.MaxValue
                    // becomes 0 through ToPrice and is rejected by the price check.
                    price = ToPrice((long)item.InstantCash * count);
                }
                else if (ConstData.Instance.Currency.TryGetValue(dataId, out currency) && currency.Type == CurrencyType.MelvatorPoint)
                {
                    // Reached only for Currency entries of type MelvatorPoint. The setting is a
                    // comma-separated list indexed by the switch below. With the default
                    // "10,20,40,80", id 10700020 gives index 2, so 40 per unit, and a count of 3
                    // costs 120. Any other MelvatorPoint id keeps index 0.
                    string pointCashSetting = SettingData.GetSettingValue("MelvatorPointCashAmount", "10,20,40,80");
                    int pointIndex = 0;
                    switch (dataId)
                    {
                        case "10700000":
                            pointIndex = 0;
                            break;
                        case "10700010":
                            pointIndex = 1;
                            break;
                        case "10700020":
                            pointIndex = 2;
                            break;
                        case "10700030":
                            pointIndex = 3;
                            break;
                    }

                    string[] pointCashValues = pointCashSetting.Split(',');
                    int pointCash = 0;
                    if (pointCashValues != null && pointIndex < pointCashValues.Length)
                    {
                        // An unparsable or missing list entry leaves pointCash at 0, which makes
                        // the price 0 and rejects the entry below.
                        int.TryParse(pointCashValues[pointIndex], out pointCash);
                    }

                    price += ToPrice((long)pointCash * count);
                }


                // Catches ids matched by none of the three branches as well as prices that ToPrice
                // zeroed because of overflow or a negative value.
                if (price <= 0)
                {
                    Logger.Instance.LogErrorFormat("BuyResourceAction", "Missing price: itemId[{0}]", dataId);

                    return ResultType.Invalid;
                }

                if (item != null)
                {
                    if (item.Type.Equals(ItemType.StorageExpansionMaterial))
                    {
                        type = CashHelper.CashSpendType.BUY_RESOURCE_WAREHOUSE;
                    }
                    else if (item.Type.Equals(ItemType.LandExpansionMaterial))
                    {
                        type = CashHelper.CashSpendType.BUY_RESOURCE_LANDEXPAND;
                    }
                    else if (item.Type.Equals(ItemType.Logging))
                    {
                        type = CashHelper.CashSpendType.BUY_RESOURCE_LOGGING;
                    }
                    else if (item.Type.Equals(ItemType.GameMoney))
                    {
                        type = CashHelper.CashSpendType.BUY_RESOURCE_GAMEMONEY;
                    }
                }

                // The sum is checked in long before adding, so spendCash can never wrap past
                // int.MaxValue.
                if ((long)spendCash + price > int.MaxValue)
                {
                    return ResultType.Invalid;
                }

                itemId = dataId;
                spendCash += price;
            }

            // Payment happens once for the whole total. If SpendCash fails, the method returns
            // NotEnoughCash and no resource from the request is granted.
            int useCash = spendCash;

            //지불할 다이아 처리
            if (!CashHelper.GetHelper().SpendCash(Context, useCash, type, itemId))
            {
                return ResultType.NotEnoughCash;
            }

            // The spend event is raised under data id 10200000 for the full charged amount.
            Context.User.EventSpendCurrency(GameObject, "10200000", useCash);

            // The second loop walks the same dictionary after payment. Every count here was
            // already checked to be positive in the first loop.
            foreach (KeyValuePair<string, int> itemInfo in Materials)
            {
                string dataId    = itemInfo.Key;
                int count        = itemInfo.Value;

                if (ConstData.Instance.Currency.ContainsKey(dataId))
                {
                    Context.User.EarnCurrency(dataId, count, "buy_resource");
                    Context.User.EventEarnCurrency(GameObject, dataId, count, false);
                }
                else
                {
                    Context.User.EarnItem(dataId, count, true);
                    Context.User.EventEarnItem(GameObject, dataId, count, false, false);
                }
            }

            response.Result = ResultType.OK;
            // Reports the total that was passed to SpendCash.
            response.SpendCash = spendCash;

            return response;
        }

        /// <summary>
        /// Turns a negative value or one above int.MaxValue into 0, which callers treat as a
        /// missing price.
        /// </summary>
        private static int ToPrice(long value)
        {
            return (value > int.MaxValue || value < 0) ? 0 : (int)value;
        }

        /// <summary>
        /// Creates the dictionary on first use. Dictionary.Add throws ArgumentException for a data
        /// id that is already present, so each id can be added only once.
        /// </summary>
        public void AddResource(string dataId, int count)
        {
            if(Materials == null)
                Materials = new Dictionary<string, int>();

            Materials.Add(dataId, count);
        }
    }
}
