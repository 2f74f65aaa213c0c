/*
 * Runs the shop actions against a fresh RuleWorld user and checks both the ResultType each returns
 * and what it leaves behind. Each action is built on user.Context and executed, and the test then
 * reads back game money, cash, item counts or facilities. That read-back shows that a refused call
 * charged and gave nothing, and that an accepted one charged and gave exactly once. The facility
 * test first adds a sales row to ConstData's SalesInformation, because the buy prices and limits
 * the field from that row.
 */
using System.Collections.Generic;
using Melvator.Data;
using Melvator.GameAction.Facility;
using Melvator.GameAction.Market;
using Melvator.GameAction.User;
using Melvator.Model;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Types;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Sharing the Engine collection makes xUnit run these tests one after another with the other
    /// Engine classes, never in parallel with them.
    /// </summary>
    [Collection("Engine")]
    public class ShopRuleTests
    {
        [Fact]
        public void FacilityBuySpendsItsGameMoneyPriceAndIsRefusedWhenShortFullOrOffTheFarm()
        {
            var user = RuleWorld.NewUser();
            // The farm starts with three fields; a fourth is on sale for 100 game money.
            RuleWorld.AddRows(ConstData.Instance.SalesInformation, "{ \"1\": { \"Id\": \"1\", \"ShopType\": \"Facility\", \"ObjectId\": \"03000001\", " +
                "\"UnlockLevel\": 1, \"MaxCount\": 4, \"PriceInfo\": [ { \"Currency\": \"GameMoney\", \"Price\": 100 } ] } }");
            // The field count is read before any buy, so each refused attempt can be shown to
            // leave it unchanged.
            int fields = user.GetFacilityCount(RuleWorld.Field);

            // An id other than the field's is refused with NotExistsData.
            Assert.Equal(ResultType.NotExistsData, new FacilityBuyAction(user.Context, "01000001", false, 10, 10).Execute().Result);
            // The field itself is refused at column 59, a cell that is not landable.
            Assert.Equal(ResultType.NotLandable, new FacilityBuyAction(user.Context, RuleWorld.Field, false, 59, 10).Execute().Result);
            // 99 is one short of the row's price of 100, so the buy fails and, as the next assert
            // shows, builds nothing.
            user.Info.GameMoney = 99;
            Assert.Equal(ResultType.NotEnoughGameMoney, new FacilityBuyAction(user.Context, RuleWorld.Field, false, 10, 10).Execute().Result);
            Assert.Equal(fields, user.GetFacilityCount(RuleWorld.Field));

            user.Info.GameMoney = 500;
            // The cast gives access to objectId, which is the key of the new field in
            // user.Facility.
            var bought = (ResponseBuyFacility)new FacilityBuyAction(user.Context, RuleWorld.Field, false, 10, 10).Execute();
            Assert.Equal(ResultType.OK, bought.Result);
            // 500 - 100 = 400.
            Assert.Equal(400, (int)user.Info.GameMoney);
            var model = user.Facility[bought.objectId];
            Assert.Equal(new[] { 10, 10, 1 }, new[] { model.Col, model.Row, model.Level });

            // Three starting fields plus this one reach MaxCount 4. The next buy is refused with
            // FacilityCountMax even though 400 covers the price, and no money is taken.
            Assert.Equal(ResultType.FacilityCountMax, new FacilityBuyAction(user.Context, RuleWorld.Field, false, 20, 10).Execute().Result);
            Assert.Equal(400, (int)user.Info.GameMoney);
        }

        [Fact]
        public void MarketBuyItemSpendsGameMoneyForTheSlotsItemsOnce()
        {
            var user = RuleWorld.NewUser();
            // This is refused with Invalid before any market list is assigned to the user.
            Assert.Equal(ResultType.Invalid, new MarketBuyItemAction(user.Context, 0).Execute().Result);
            // There are three slots: 3 crops for 30, 1 crop for 600 (more than the 500 held), and
            // 50 crops for 1 (more than the storage takes).
            user.Market = new List<MarketModel>
            {
                new MarketModel { Data = new DataInfo { DataId = RuleWorld.Crop, Count = 3 }, Price = 30 },
                new MarketModel { Data = new DataInfo { DataId = RuleWorld.Crop, Count = 1 }, Price = 600 },
                new MarketModel { Data = new DataInfo { DataId = RuleWorld.Crop, Count = 50 }, Price = 1 },
            };

            // Index 3 is one past the last slot.
            Assert.Equal(ResultType.NotExistsModel, new MarketBuyItemAction(user.Context, 3).Execute().Result);
            Assert.Equal(ResultType.NotEnoughGameMoney, new MarketBuyItemAction(user.Context, 1).Execute().Result);
            // Fifty crops overflow the storage even at a price of 1. The refusal names the
            // warehouse that is full.
            var full = new MarketBuyItemAction(user.Context, 2).Execute();
            Assert.Equal(ResultType.FullStorage, full.Result);
            Assert.Equal(RuleWorld.Storage, full.CapacityFullWarehouseId);
            // Neither refusal charged or gave anything, so money stays 500 and crops stay 4.
            Assert.Equal(500, (int)user.Info.GameMoney);
            Assert.Equal(4, user.GetItemCount(RuleWorld.Crop));

            // Slot 0 charges 30 (500 - 30 = 470) and adds its 3 crops (4 + 3 = 7).
            Assert.Equal(ResultType.OK, new MarketBuyItemAction(user.Context, 0).Execute().Result);
            Assert.Equal(470, (int)user.Info.GameMoney);
            Assert.Equal(7, user.GetItemCount(RuleWorld.Crop));
            Assert.True(user.Market[0].IsPurchased);
            // Once IsPurchased is set, the same slot answers AlreadyCompleted and charges nothing
            // more.
            Assert.Equal(ResultType.AlreadyCompleted, new MarketBuyItemAction(user.Context, 0).Execute().Result);
            Assert.Equal(470, (int)user.Info.GameMoney);
        }

        [Fact]
        public void TooltipSellGivesTwoFifthsOfTheTopPriceForItemsHeldAndRefusesAnotherPrice()
        {
            var user = RuleWorld.NewUser();
            // The crop's GameMoneyMax is 3: 3 * 2 / 5 = 1 game money each.
            Assert.Equal(ResultType.Invalid, new FloatingTooltipSellAction(user.Context, RuleWorld.Crop, 2, 4).Execute().Result);
            // The price 5 × 1 matches, but only 4 crops are held.
            Assert.Equal(ResultType.NotEnoughItem, new FloatingTooltipSellAction(user.Context, RuleWorld.Crop, 5, 5).Execute().Result);
            // A count of zero is refused even though its price of 0 matches.
            Assert.Equal(ResultType.Invalid, new FloatingTooltipSellAction(user.Context, RuleWorld.Crop, 0, 0).Execute().Result);
            Assert.Equal(4, user.GetItemCount(RuleWorld.Crop));

            Assert.Equal(ResultType.OK, new FloatingTooltipSellAction(user.Context, RuleWorld.Crop, 2, 2).Execute().Result);
            Assert.Equal(2, user.GetItemCount(RuleWorld.Crop));
            // 500 + 2 × 1 = 502.
            Assert.Equal(502, (int)user.Info.GameMoney);
        }

        [Fact]
        public void BuyResourceSpendsTheItemsInstantCashAndGivesThemEvenOverCapacity()
        {
            var user = RuleWorld.NewUser();
            // The 47 crops cost 47 cash, as SpendCash shows below.
            var crops = new Dictionary<string, int> { { RuleWorld.Crop, 47 } };
            // An id the item data does not know is refused.
            Assert.Equal(ResultType.Invalid, new BuyResourceAction(user.Context, new Dictionary<string, int> { { "nothing", 1 } }).Execute().Result);
            Assert.Equal(ResultType.Invalid, new BuyResourceAction(user.Context, new Dictionary<string, int> { { RuleWorld.Crop, 0 } }).Execute().Result);
            // The fresh user's cash does not cover 47, and the refusal adds no crops.
            Assert.Equal(ResultType.NotEnoughCash, new BuyResourceAction(user.Context, crops).Execute().Result);
            Assert.Equal(4, user.GetItemCount(RuleWorld.Crop));

            // The asserts below imply 20 free cash at the start. 20 free + 27 paid = 47, which
            // leaves 0 free and 30 - 27 = 3 paid.
            user.Info.PaidCash = 30;
            var bought = new BuyResourceAction(user.Context, crops).Execute();
            Assert.Equal(ResultType.OK, bought.Result);
            Assert.Equal(47, bought.SpendCash);
            // Free cash goes first.
            Assert.Equal(new[] { 0, 3 }, new[] { (int)user.Info.FreeCash, (int)user.Info.PaidCash });
            // 4 + 47 = 51 is held, although 4 + 50 was refused as FullStorage in the market test,
            // so this purchase does not check capacity.
            Assert.Equal(51, user.GetItemCount(RuleWorld.Crop));
        }
    }
}
