using System.Linq;
using GameServer;
using Melvator;
using Melvator.Data;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Area H, run from the player's first scene against the server stand-in: workers, the gacha, the laboratory, the
    // landmark, the treasure box.
    [Collection("Engine")]
    public class WorkerJobTests
    {
        /// <summary>The gacha house opens the gacha, and its page the draws; the draw's animation is tapped through.</summary>
        static void Draw(string button)
        {
            Game.Click("Farm/" + Define.GachaId);
            Game.Click("UI Root/UIManager/GachaUI/Slot[0]");
            Game.Click("GachaUI/Content/" + button);
            if (button == "BtnByCash") Game.Click("GachaCheckBuyUI/BuyWithCash");
            Game.Run(3f);
            Game.Click("Content/AnimationSkip");
            Game.Click("Content/AnimationSkip");
        }

        /// <summary>The shop's tab's first facility dragged onto the farm cell, as the player buys it.</summary>
        static void BuyFromShop(int tab, string list, int col, int row)
        {
            Game.Click("UI Root/FarmUI/homeContainer/BtnShop");
            Game.Click("UI Root/FarmUI/bottom/shop/tabs[" + tab + "]");
            FarmJobTests.Drag(Game.Find("UI Root/FarmUI/bottom/shop/" + list + "/scrollView/item index:0"), Camera.main.WorldToScreenPoint(new Vector3(col, 0, row)));
        }

        /// <summary>A new guest grows none of these yet: they are put in the stored and the phone's storage.</summary>
        static void Earn(Server server, params string[] items)
        {
            foreach (var item in items)
            {
                server.Users.All.Single().EarnItem(item, 5, true);
                Melvator.Farm.User.Instance.EarnItem(item, 5, true);
            }
        }

        [Fact]
        public void ALaboratoryUpgradeOfAFactorySpendsItsJewels()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                BuyFromShop(0, "list", 30, 38);
                Earn(server, "20602000");
                Game.Click("Farm/" + Define.LaboratoryId);
                Game.Click("LaboratoryUI/list/scrollView/item index:0");
                Game.Click(Game.RunUntilFound("LaboratoryUpgradeUI/EffectGrid").transform.GetChild(0).Find("BtnUpgrade").gameObject);
                Game.Click("LaboratoryUpgradeConfirmUI/BtnUpgrade");
                Game.Run(5f);

                var user = server.Users.All.Single();
                var factory = user.Facility.Values.Single(f => f.DataId == "04000001");
                Assert.Equal(2, factory.UpgradeInfo.TotalLevel);
                Assert.Equal(5 - 1, user.GetItemCount("20602000"));
            });
        }

        [Fact]
        public void AWorkerDraggedFromTheShopIsFedUntilItsExpIsFullThenLevelsUpForItsMaterials()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                BuyFromShop(3, "ListBig", 27, 28);
                Earn(server, "20100002", "20400001");
                var user = server.Users.All.Single();
                var objectId = user.Qltons.Keys.Single();
                Game.Click("Farm/MelvatorManager/30001");
                Game.Click("MelvatorUI/BtnShowInfo");
                // A worker whose energy is full takes 65% of a feed's exp (MelvatorEarnExpFactor): 6 of 10, four feeds to fill 20.
                for (int i = 0; i < 4; i++)
                {
                    Game.Click("MelvatorInfoUI/BtnFeed");
                    Game.Run(3f);
                    Assert.Equal(System.Math.Min(20, 6 * (i + 1)) + "/20", Game.Label("MelvatorInfoUI/LabelExp"));
                }
                Game.Click("MelvatorInfoUI/BtnLevelUp");
                Game.Click("MelvatorLevelUI/BtnLevelUp");
                Game.Click("MelvatorLevelUpConfirmUI/BtnOk");
                Game.Run(3f);
                Game.RunUntilFound("UI Root/UIManager/MelvatorLevelUpUI");

                Assert.Equal(2, (int)user.Qltons[objectId].Level);
                Assert.Equal(500 - 100 - 50, (int)user.Info.GameMoney);
            });
        }

        [Fact]
        public void AWorkersWorkIsFinishedAtOnceForCash()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                BuyFromShop(3, "ListBig", 27, 28);
                var objectId = server.Users.All.Single().Qltons.Keys.Single();
                Game.Click("Farm/MelvatorManager/30001");
                Game.Click("MelvatorUI/BtnShowInfo");
                int price = int.Parse(Game.Label("MelvatorInfoUI/LabelInstantCash"));
                Game.Click("MelvatorInfoUI/BtnInstantComplete");
                Game.Click("MelvatorCheckCashUI/BtnOk");
                Game.RunUntilFound("MelvatorInfoUI/BtnReward", 30f);

                var user = server.Users.All.Single();
                Assert.True(price > 0);
                Assert.Equal(20 - price, (int)user.Info.Cash);
                Assert.True(user.Qltons[objectId].FinishAt <= Melvator.Util.Timer.GetTimestamp());
            });
        }

        [Fact]
        public void AGachaDrawIsFreeFirstThenCostsItsCashAndPutsTheDrawnDecorationsInStorage()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                Draw("BtnByFree");
                Game.RunUntilFound("UI Root/UIManager/GachaResultUI", 30f);
                Game.Click("GachaResultUI/BtnFarm");
                Game.Run(2f);
                Draw("BtnByCash");
                var result = Game.Label("UI Root/UIManager/GachaResultUI/LabelDecoNameCount");

                var user = server.Users.All.Single();
                var items = ConstData.Instance.GachaItem.FindAll(x => x.GachaId == "1");
                Assert.Equal(20 - ConstData.Instance.Gacha["1"].Cash, (int)user.Info.Cash);
                Assert.Equal("15", Game.Label("UI Root/FarmUI/userState/labelCash"));
                // Each draw put Count of one of the gacha's decorations in storage, the last one the result shows.
                Assert.Equal(2, user.GachaDecoBuyCount["1"].Values.Sum());
                Assert.Equal(user.Facility.Values.Count(f => f.IsStored), user.GachaDecoBuyCount["1"].Sum(p => p.Value * items.Single(i => i.DataId == p.Key).Count));
                Assert.Contains(items, i => result.StartsWith("Facility." + i.DataId));
                Assert.Equal(2, user.Info.SlotTicket);
            });
        }
        [Fact]
        public void ATreasureBoxOpensForOneCashPerLevelAndGivesOneOfItsRewards()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                Game.Click("Farm/" + Define.TreasureId);
                Assert.Equal("1", Game.Label("TreasureBoxUI/LabelCashAmount"));
                Game.Click("TreasureBoxUI/BtnOpen");
                var count = Game.Label("UI Root/UIManager/TreasureBoxResultUI/CountLabel");
                Game.Click("TreasureBoxResultUI/BtnOk");

                var user = server.Users.All.Single();
                var reward = ConstData.Instance.RandomBoxReward.Select(r => r.Value).Single(r => "x" + r.RewardCount == count);
                Assert.True(user.Facility.Values.Single(f => f.DataId == Define.TreasureId).IsStored);
                Assert.Equal(1, user.TreasureBoxTryOnToday);
                Assert.Equal(20 - 1 + (reward.RewardType == Melvator.Types.ObjectType.Cash ? reward.RewardCount : 0), (int)user.Info.Cash);
                Assert.Null(Game.Find("Farm/" + Define.TreasureId));
            });
        }
        [Fact]
        public void ALandmarkTakesADecorationFromStorageForItsExpAndGameMoney()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                Draw("BtnByFree");
                Game.Click("GachaResultUI/BtnFarm");
                Game.Run(2f);
                Game.Click("Farm/90100001");
                Game.Click("DecoInfo/BtnLandmark");
                Game.Click("LandmarkInfoUI/BtnExpUp");
                Game.Click("LandmarkExpUpUI/list/scrollView/item index:0");
                Game.Click("LandmarkExpUpUI/BtnExpUp");
                Game.Click("LandmarkExpUpConfirmUI/BtnOk");
                var exp = Game.RunUntilFound("LandmarkExpUpResultUI/LabelRightExp", 30f).GetComponent<UILabel>().text;

                var user = server.Users.All.Single();
                var landmark = user.Facility.Values.Single(f => f.DataId == "90100001");
                var drawn = ConstData.Instance.Facility[user.GachaDecoBuyCount["1"].Keys.Single()].IntParams[1];
                Assert.Equal(drawn.ToString(), exp);
                Assert.Equal(drawn, landmark.Exp);
                Assert.Equal(500 - drawn, (int)user.Info.GameMoney);
            });
        }
    }
}
