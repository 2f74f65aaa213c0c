/*
 * End-to-end tests that drive the game client through its UI and then assert on both the server's
 * user record and the labels on screen. Each test hands Game.Start a body that receives the
 * server, logs in a new guest, and then clicks, drags and runs frames. Helpers compose the common
 * flows: Draw works the gacha, BuyFromShop places a facility, Upgrade goes through the laboratory,
 * and TapAndDrag works a floating menu. Some tests first rewrite tables in a copy from
 * Game.DataCopy to shorten times or lower thresholds, then pass that folder on. The cash sums take
 * a new guest's start as 20 cash and 500 game money.
 */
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
            // Tapping the gacha facility opens the gacha UI; Slot[0] is the first gacha, which the
            // tests read as gacha id 1.
            Game.Click("Farm/" + Define.GachaId);
            Game.Click("UI Root/UIManager/GachaUI/Slot[0]");
            Game.Click("GachaUI/Content/" + button);
            // Paid draws raise a confirmation, each kind with its own button; the free draw has
            // none.
            if (button == "BtnByCash") Game.Click("GachaCheckBuyUI/BuyWithCash");
            if (button == "BtnByCashMany") Game.Click("GachaCheckBuyManyUI/BtnBuy");
            // Three seconds let the request answer and the animation begin before it is skipped.
            Game.Run(3f);
            // Two skip taps are sent to get through the whole animation.
            Game.Click("Content/AnimationSkip");
            Game.Click("Content/AnimationSkip");
        }

        /// <summary>The shop's tab's facility dragged onto the farm cell, as the player buys it.</summary>
        internal static void BuyFromShop(int tab, string dataId, int col, int row)
        {
            Game.Click("UI Root/FarmUI/homeContainer/BtnShop");
            Game.Click("UI Root/FarmUI/bottom/shop/tabs[" + tab + "]");
            // The slot is picked out by its shop-slot component and a LabelName holding the
            // facility's localized name; Single fails the test if none or several match.
            var slot = StandIn.AllObjects.Single(g => g.activeInHierarchy && g.GetComponent<Melvator.UI.Slot.FarmShopSlot>() != null && g.GetComponentsInChildren<UILabel>().Any(l => l.name == "LabelName" && l.text == L.Facility(dataId)));
            // The drop goes to the screen point of world (col, 0, row), so col maps to x and row
            // to z.
            FarmJobTests.Drag(slot, Camera.main.WorldToScreenPoint(new Vector3(col, 0, row)));
        }

        /// <summary>A factory bought and upgraded in the laboratory in each effect given (its index in the list), the jewels it lacks bought for cash.</summary>
        static void Upgrade(string factory, int col, int row, params int[] effects)
        {
            // The factory is placed before the laboratory opens; the first list item is the one
            // tapped in each round.
            BuyFromShop(0, factory, col, row);
            Game.Click("Farm/" + Define.LaboratoryId);
            foreach (int effect in effects)
            {
                Game.Click("LaboratoryUI/list/scrollView/item index:0");
                // The effect index picks the child of EffectGrid whose upgrade button is tapped;
                // RunUntilFound waits for the grid to appear.
                Game.Click(Game.RunUntilFound("LaboratoryUpgradeUI/EffectGrid").transform.GetChild(effect).Find("BtnUpgrade").gameObject);
                Game.Click("LaboratoryUpgradeConfirmUI/BtnUpgrade");
                // Each round confirms the prompt to buy, for cash, the jewels the upgrade lacks.
                Game.Click("UI Root/UIManager/BuyResourceUI/btnOk");
                Game.Run(3f);
            }
        }

        [Fact]
        public void ALaboratoryUpgradeOfAFactoryBuysTheJewelsItLacksForCashAndSpendsThemUpToItsFourthLevel()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                // Three upgrades: the third's cost (FacilityUpgradeCostData level 3) adds the second jewel.
                Upgrade("04000001", 30, 38, 0, 0, 0);

                var user = server.Users.All.Single();
                var factory = user.Facility.Values.Single(f => f.DataId == "04000001");
                // Three upgrades from level 1 leave a total level of 4.
                Assert.Equal(4, factory.UpgradeInfo.TotalLevel);
                // Every jewel that was bought was spent, so none of either kind remain.
                Assert.Equal(0, user.GetItemCount("20602000") + user.GetItemCount("20602010"));
                // Cash: 20, less five of the first jewel and one of the second, each at its
                // instant-cash price.
                Assert.Equal(20 - 5 * ConstData.Instance.Item["20602000"].InstantCash - ConstData.Instance.Item["20602010"].InstantCash, (int)user.Info.Cash);
            }, FarmJobTests.FactoriesBuiltAtOnce());
        }

        [Fact]
        public void ALaboratoryUpgradesAFactorysTimeAndSlotOnceItsLevelOpensThemAndShowsEachEffect()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                // Its effects: coins, exp, time, slot; time and slot open at the second level (the unlock levels' settings).
                Upgrade("04000002", 36, 34, 0, 2, 3);
                // Reopening the first item shows the four effect labels in order coins, exp, time
                // and slot; exp was never upgraded and shows 0%.
                Game.Click("LaboratoryUI/list/scrollView/item index:0");
                var effects = Game.RunUntilFound("LaboratoryUpgradeUI/EffectGrid").transform;
                Assert.Equal(new[] { "3%", "0%", "2%", "1" }, Enumerable.Range(0, 4).Select(i => effects.GetChild(i).Find("LabelEffect").GetComponent<UILabel>().text));
                var upgrade = server.Users.All.Single().Facility.Values.Single(f => f.DataId == "04000002").UpgradeInfo;
                // One upgrade each to coins, time and slot raises the total from 1 to 4, with one
                // level each in time and slot.
                Assert.Equal(4, upgrade.TotalLevel);
                Assert.Equal(1, upgrade.ReduceTimeLevel);
                Assert.Equal(1, upgrade.IncreaseSlotLevel);
            }, FarmJobTests.FactoriesBuiltAtOnce());
        }

        /// <summary>The farm's first object of the data id, tapped as a finger does, and a floating menu's item dragged onto it.</summary>
        static void TapAndDrag(string dataId, string menuItem)
        {
            // Only active objects of that name whose parent is named Farm count, so objects of the
            // same name elsewhere are passed over.
            System.Func<GameObject> find = () => StandIn.AllObjects.FirstOrDefault(g => g.activeInHierarchy && g.name == dataId && g.transform.parent != null && g.transform.parent.name == "Farm");
            // Waits up to 100 steps of 0.1 s, ten seconds of game time, for the object to appear.
            for (int i = 0; i < 100 && find() == null; i++) Game.Run(0.1f);
            var target = find();
            // On failure the message lists the names of the farm's active children, to show what
            // was there instead.
            Assert.True(target != null, string.Join(",", StandIn.AllObjects.Where(g => g.activeInHierarchy && g.transform.parent != null && g.transform.parent.name == "Farm").Select(g => g.name)));
            var point = Camera.main.WorldToScreenPoint(target.transform.position);
            // The press and click go straight to the target, with a touch down and up at its
            // screen point around them, the way a finger tap reaches the UI camera.
            UICamera.selectedObject = target;
            StandIn.Touch(point, true);
            UICamera.Notify(target, "OnPress", true);
            StandIn.Touch(point, false);
            UICamera.Notify(target, "OnClick", null);
            Game.Run(0.5f);
            // The menu item is matched by ItemId among active floating items; if none matches, the
            // object is only tapped.
            var item = Object.FindObjectsOfType<Melvator.UI.FloatingUI.FloatingMenuItem>().FirstOrDefault(i => i.gameObject.activeInHierarchy && i.ItemId == menuItem);
            // The camera may still be gliding after the tap: the drop goes where the object is now on the screen.
            if (item != null) FarmJobTests.Drag(item.gameObject, Camera.main.WorldToScreenPoint(target.transform.position));
        }

        [Fact]
        public void AWorkerIsFedWhatTheFarmGrowsAndMakesUntilItsExpIsFullThenLevelsUpForItsMaterials()
        {
            // The test works on a copied data folder, so its table edits reach no other test.
            var data = Game.DataCopy();
            var items = System.IO.Path.Combine(data, "tables", "ItemData.qlt");
            // Every production time of 60 in the item table becomes 2, so the factory's feed is
            // done within the short runs that follow.
            System.IO.File.WriteAllText(items, System.IO.File.ReadAllText(items).Replace("\"ProductionTime\": 60", "\"ProductionTime\": 2"));
            // FactoriesBuiltAtOnce is given the same copy, and Game.Start then runs on that folder
            // with both edits.
            FarmJobTests.FactoriesBuiltAtOnce(data);
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                // Tab 3 holds the worker; buying it puts it on cell (27, 28).
                BuyFromShop(3, "30001", 27, 28);
                BuyFromShop(0, "04000001", 30, 38);
                // The worker's food: the field grows its crop free the first time, the factory makes its feed.
                TapAndDrag("03000001", "20100002");
                // The factory gets its feed order; the Run(3f) that follows outlasts the
                // two-second production time set above.
                TapAndDrag("04000001", "20400001");
                Game.Run(3f);
                TapAndDrag("03000001", "03000001");
                TapAndDrag("04000001", null);
                Game.Run(2f);
                var user = server.Users.All.Single();
                var objectId = user.Qltons.Keys.Single();
                Assert.Equal(2, user.GetItemCount("20100002"));
                Assert.Equal(3, user.GetItemCount("20400001"));
                // The worker's farm object opens its menu, and BtnShowInfo opens its info panel.
                Game.Click("Farm/MelvatorManager/30001");
                Game.Click("MelvatorUI/BtnShowInfo");
                // A worker whose energy is full takes 65% of a feed's exp (MelvatorEarnExpFactor): 6 of 10, four feeds to fill 20.
                for (int i = 0; i < 4; i++)
                {
                    Game.Click("MelvatorInfoUI/BtnFeed");
                    Game.Run(3f);
                    // After feed i+1 the label shows 6(i+1) capped at 20: 6, 12, 18, then 20/20.
                    Assert.Equal(System.Math.Min(20, 6 * (i + 1)) + "/20", Game.Label("MelvatorInfoUI/LabelExp"));
                }
                // Levelling up passes through three panels: the info's button, the level panel's
                // button and the confirmation's OK.
                Game.Click("MelvatorInfoUI/BtnLevelUp");
                Game.Click("MelvatorLevelUI/BtnLevelUp");
                Game.Click("MelvatorLevelUpConfirmUI/BtnOk");
                Game.Run(3f);
                // The level-up result panel shows the new level before it is dismissed.
                Assert.Equal("2", Game.Label("UI Root/UIManager/MelvatorLevelUpUI/LabelLevelNow"));
                Game.Click("MelvatorLevelUpUI/BtnOk");
                Game.Run(1f);

                Assert.Equal("2", Game.Label("MelvatorInfoUI/LabelLevel"));
                Assert.Equal(2, (int)user.Qltons[objectId].Level);
                // Game money falls from 500 by 100, 100 and 50 over the run's purchases and
                // level-up.
                Assert.Equal(500 - 100 - 100 - 50, (int)user.Info.GameMoney);
            }, data);
        }

        [Fact]
        public void AWorkersWorkIsFinishedAtOnceForCashAndItsFirstRewardIsTheMaterialOfItsSkill()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                BuyFromShop(3, "30001", 27, 28);
                var objectId = server.Users.All.Single().Qltons.Keys.Single();
                Game.Click("Farm/MelvatorManager/30001");
                Game.Click("MelvatorUI/BtnShowInfo");
                // The instant-completion price is read from its label, so the cash check follows
                // whatever the data sets.
                int price = int.Parse(Game.Label("MelvatorInfoUI/LabelInstantCash"));
                Game.Click("MelvatorInfoUI/BtnInstantComplete");
                Game.Click("MelvatorCheckCashUI/BtnOk");
                // Waits up to 30 s for the reward button, then taps it.
                Game.Click(Game.RunUntilFound("MelvatorInfoUI/BtnReward", 30f));

                // A first reward is its skill's (ItemObstacle) material, from ExpandMaterialWeightData; the work spends energy and gives exp.
                var user = server.Users.All.Single();
                // A zero price would let the cash check pass without showing any charge.
                Assert.True(price > 0);
                Assert.Equal(20 - price, (int)user.Info.Cash);
                Assert.Equal("x 1", Game.Label("UI Root/UIManager/MelvatorWorkResultUI/LabelItemCount"));
                Assert.Equal(1, user.GetItemCount("30300001"));
                // The work spent 4 energy from a full 10.
                Assert.Equal(10 - 4, (int)user.Qltons[objectId].Energy);
                // The work gave 2 of the 20 exp the worker's level needs.
                Assert.Equal("2/20", Game.Label("MelvatorInfoUI/LabelExp"));
                // Once the reward is taken, FinishAt lies after the current timestamp.
                Assert.True(user.Qltons[objectId].FinishAt > Melvator.Util.Timer.GetTimestamp());
            });
        }

        [Fact]
        public void TheWorkersListShowsEachWorkerWhoseRowOpensItsInfoAndItsSkill()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                BuyFromShop(3, "30001", 27, 28);
                Game.Click("Farm/MelvatorManager/30001");
                Game.Click("MelvatorUI/BtnList");
                // One worker out of a limit of ten.
                Assert.Equal("1/10", Game.Label("MelvatorListUI/LabelMelvatorCount"));
                Assert.Equal("0/20", Game.Label("MelvatorListUI/List/scrollView/item index:0/Container/LabelExp"));
                Game.Click("MelvatorListUI/List/scrollView/item index:0/Container/IconSkill");
                // The description label shows the skill's localization key as it is.
                Assert.Equal("Melvator.Skill.ItemObstacle.Desc", Game.Label("UI Root/UIManager/MelvatorSkillInfoUI/LabelSkillDesc"));
                Game.Click("MelvatorSkillInfoUI/BtnClose");
                // Tapping the row's container, not its skill icon, opens the worker's info panel.
                Game.Click("MelvatorListUI/List/scrollView/item index:0/Container");

                var worker = server.Users.All.Single().Qltons.Values.Single();
                // The level and energy labels are checked against the server's record rather than
                // fixed numbers.
                Assert.Equal(worker.Level.ToString(), Game.Label("UI Root/UIManager/MelvatorInfoUI/LabelLevel"));
                Assert.Equal(worker.Energy + "/10", Game.Label("MelvatorInfoUI/LabelEnergy"));
            });
        }

        [Fact]
        public void AWorkerPointIsBoughtForItsCashOnceItsSlotIsUnlocked()
        {
            var data = Game.DataCopy();
            var settings = System.IO.Path.Combine(data, "tables", "SettingData.qlt");
            // The settings gain a MelvatorPointUnlockLevel of 1,1,15,15; the asserts expect slot 0
            // open and slot 2 without its Open button at a new guest's level.
            System.IO.File.WriteAllText(settings, System.IO.File.ReadAllText(settings).Replace("{\n", "{\n  \"MelvatorPointUnlockLevel\": {\"Id\": \"MelvatorPointUnlockLevel\", \"Value\": \"1,1,15,15\"},\n"));
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                Game.Click("UI Root/FarmUI/userState/MelvatorPointObj");
                // Slot 2 has no Open button, so that slot is still locked.
                Assert.Null(Game.Find("MelvatorPointShopUI/Slot[2]/Open"));
                Game.Click("MelvatorPointShopUI/Slot[0]/Open");
                Game.Click("UI Root/UIManager/BuyResourceUI/btnOk");
                Game.Run(3f);

                var user = server.Users.All.Single();
                // One worker point, bought for 10 of the 20 cash.
                Assert.Equal(1, user.GetCurrency("10700000"));
                Assert.Equal(20 - 10, (int)user.Info.Cash);
                Assert.Equal("1", Game.Label("MelvatorPointShopUI/Slot[0]/LabelCount"));
            }, data);
        }

        [Fact]
        public void AGachaDrawIsFreeFirstThenCostsItsCashAndPutsTheDrawnDecorationsInStorage()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                // The first draw is free; after it, the same gacha costs cash.
                Draw("BtnByFree");
                // Waits up to 30 s for the result panel, then goes back to the farm.
                Game.RunUntilFound("UI Root/UIManager/GachaResultUI", 30f);
                Game.Click("GachaResultUI/BtnFarm");
                Game.Run(2f);
                Draw("BtnByCash");
                // The name and count shown for the paid draw's decoration, checked below against
                // the gacha's items.
                var result = Game.Label("UI Root/UIManager/GachaResultUI/LabelDecoNameCount");

                var user = server.Users.All.Single();
                // Every item of gacha 1, each with its decoration id and the Count one draw gives.
                var items = ConstData.Instance.GachaItem.FindAll(x => x.GachaId == "1");
                Assert.Equal(20 - ConstData.Instance.Gacha["1"].Cash, (int)user.Info.Cash);
                // The label reads 15 after one paid draw from 20, so this gacha's single price in
                // the data is 5.
                Assert.Equal("15", Game.Label("UI Root/FarmUI/userState/labelCash"));
                // Each draw put Count of one of the gacha's decorations in storage, the last one the result shows.
                Assert.Equal(2, user.GachaDecoBuyCount["1"].Values.Sum());
                // Stored facilities must equal, over the drawn ids, times drawn multiplied by that
                // item's Count; one draw of a Count-3 item plus one of a Count-1 item make four
                // stored.
                Assert.Equal(user.Facility.Values.Count(f => f.IsStored), user.GachaDecoBuyCount["1"].Sum(p => p.Value * items.Single(i => i.DataId == p.Key).Count));
                Assert.Contains(items, i => result.StartsWith("Facility." + i.DataId));
                Assert.Equal(2, user.Info.SlotTicket);
            });
        }
        [Fact]
        public void AGachasManyDrawTakesItsManyPriceForItsManyDecorations()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                Draw("BtnByFree");
                Game.Click("GachaResultUI/BtnFarm");
                Game.Run(2f);
                Draw("BtnByCashMany");
                // The many-draw has its own result panel, waited for up to 30 s.
                Game.RunUntilFound("UI Root/UIManager/GachaResultManyUI", 30f);

                var user = server.Users.All.Single();
                var gacha = ConstData.Instance.Gacha["1"];
                Assert.Equal(20 - gacha.CashMany, (int)user.Info.Cash);
                Assert.Equal((20 - gacha.CashMany).ToString(), Game.Label("UI Root/FarmUI/userState/labelCash"));
                // One free draw plus ManyCount from the many-draw: with a ManyCount of 10, eleven
                // draws are counted.
                Assert.Equal(1 + gacha.ManyCount, user.GachaDecoBuyCount["1"].Values.Sum());
                // One active result slot for each decoration of the many-draw.
                Assert.Equal(gacha.ManyCount, Object.FindObjectsOfType<Melvator.UI.Slot.GachaResultManySlot>().Count(s => s.gameObject.activeInHierarchy));
            });
        }

        [Fact]
        public void ADrawnDecorationIsInstalledFromItsResultOnTheFarmAndEditModeIsLeftAfter()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                Draw("BtnByFree");
                // The result's install button leads to the farm's decoration list, whose first
                // item is dragged to cell (32, 38).
                Game.Click(Game.RunUntilFound("GachaResultUI/BtnInstall", 30f));
                FarmJobTests.Drag(Game.RunUntilFound("UI Root/FarmUI/bottom/deco/list/scrollView/item index:0"), Camera.main.WorldToScreenPoint(new Vector3(32, 0, 38)));
                Game.Run(2f);
                // The decorations' list closes; then edit mode's off button shows.
                Game.Click("UI Root/FarmUI/bottom/btnDeco");
                Game.Click("UI Root/FarmUI/BtnEditModeOff");

                // The decoration is found by the cell it was dropped on, and it is no longer in
                // storage.
                var placed = server.Users.All.Single().Facility.Values.Single(f => f.Col == 32 && f.Row == 38);
                Assert.False(placed.IsStored);
                Assert.False(Melvator.Farm.Farm.Instance.EditModeMgr.IsOnEditMode());
                // The level label is found again once edit mode is over.
                Assert.NotNull(Game.Find("UI Root/FarmUI/userState/labelLevel"));
            });
        }

        [Fact]
        public void AGachaWhoseDecorationsAreAllDrawnGivesItsWorkerPointsOnce()
        {
            var data = Game.DataCopy();
            var items = System.IO.Path.Combine(data, "tables", "GachaItemData.qlt");
            // The gacha's item table is cut down to the file's second line (index 1), its trailing
            // comma dropped, inside new braces, so one free draw draws every decoration.
            System.IO.File.WriteAllText(items, "{\n" + System.IO.File.ReadAllLines(items)[1].TrimEnd(',') + "\n}\n");
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                Draw("BtnByFree");
                Game.Click("GachaResultUI/BtnFarm");
                Game.Run(2f);
                Game.Click("Farm/" + Define.GachaId);
                Game.Click("UI Root/UIManager/GachaUI/Slot[0]");
                // With every decoration drawn, the gacha offers its complete reward.
                Game.Click("GachaUI/Content/BtnGetCompleteReward");
                Game.Run(3f);

                var user = server.Users.All.Single();
                // The worker points given equal the gacha's MelvatorPoint.
                Assert.Equal(ConstData.Instance.Gacha["1"].MelvatorPoint, user.GetCurrency("10700000"));
                Assert.Contains("1", user.GachaCompleteReward);
                // The button is gone once the reward is taken, so it can't be claimed twice.
                Assert.Null(Game.Find("GachaUI/Content/BtnGetCompleteReward"));
            }, data);
        }

        [Fact]
        public void ATreasureBoxOpensForOneCashPerLevelAndGivesOneOfItsRewardsAndComesBackOnALaterDay()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                Game.Click("Farm/" + Define.TreasureId);
                // At a new guest's level, opening the box costs 1 cash.
                Assert.Equal("1", Game.Label("TreasureBoxUI/LabelCashAmount"));
                Game.Click("TreasureBoxUI/BtnOpen");
                // The count label, an "x" before the amount, is the only sign of which reward
                // came.
                var count = Game.Label("UI Root/UIManager/TreasureBoxResultUI/CountLabel");
                Game.Click("TreasureBoxResultUI/BtnOk");

                var user = server.Users.All.Single();
                // The reward is the single Treasure reward whose count matches the label; Single
                // fails if two treasure rewards share that count.
                var reward = ConstData.Instance.RandomBoxReward.Select(r => r.Value).Single(r => r.SubType == Melvator.Types.SubType.Treasure && "x" + r.RewardCount == count);
                // The opened box goes into storage and so leaves the farm, as the later Find
                // confirms.
                Assert.True(user.Facility.Values.Single(f => f.DataId == Define.TreasureId).IsStored);
                Assert.Equal(1, user.TreasureBoxTryOnToday);
                // Cash: 20, less 1 for the box, plus the reward's count when the reward is cash.
                Assert.Equal(20 - 1 + (reward.RewardType == Melvator.Types.ObjectType.Cash ? reward.RewardCount : 0), (int)user.Info.Cash);
                Assert.Null(Game.Find("Farm/" + Define.TreasureId));

                // A later day's login brings the box back.
                user.LastLoginTime -= 86400L;
                // With the last login moved back 86400 seconds, one day, this fresh boot against
                // the same server counts as a later day's login.
                Game.Reset();
                Game.Boot(server.Url);
                // Waits up to 90 s for the boot to put the box back on the farm.
                Game.RunUntilFound("Farm/" + Define.TreasureId, 90f);
                // The day's count of tries is back to zero as well.
                Assert.Equal(0, user.TreasureBoxTryOnToday);
            });
        }
        // A free draw's decoration, from storage, given to the landmark for its exp.
        static void GiveTheLandmarkAFreeDrawnDecoration()
        {
            // The free draw's decoration goes into storage, where the landmark's exp-up list finds
            // it.
            Draw("BtnByFree");
            Game.Click("GachaResultUI/BtnFarm");
            Game.Run(2f);
            Game.Click("Farm/90100001");
            Game.Click("DecoInfo/BtnLandmark");
            Game.Click("LandmarkInfoUI/BtnExpUp");
            // The first item of the exp-up list is the one drawn decoration.
            Game.Click("LandmarkExpUpUI/list/scrollView/item index:0");
            Game.Click("LandmarkExpUpUI/BtnExpUp");
            Game.Click("LandmarkExpUpConfirmUI/BtnOk");
        }

        [Fact]
        public void ALandmarkTakesADecorationFromStorageForItsExpAndGameMoney()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                GiveTheLandmarkAFreeDrawnDecoration();
                // The right-hand exp label of the result panel is read once it appears.
                var exp = Game.RunUntilFound("LandmarkExpUpResultUI/LabelRightExp", 30f).GetComponent<UILabel>().text;

                var user = server.Users.All.Single();
                var landmark = user.Facility.Values.Single(f => f.DataId == "90100001");
                // The one drawn decoration's exp is its facility data's IntParams[1].
                var drawn = ConstData.Instance.Facility[user.GachaDecoBuyCount["1"].Keys.Single()].IntParams[1];
                Assert.Equal(drawn.ToString(), exp);
                Assert.Equal(drawn, landmark.Exp);
                // The exp-up costs as much game money as it gives exp, so 500 falls by that
                // amount.
                Assert.Equal(500 - drawn, (int)user.Info.GameMoney);
            });
        }

        [Fact]
        public void ALandmarkWhoseExpReachesItsLevelsExpLevelsUpAndShowsItsNewLevel()
        {
            var data = Game.DataCopy();
            // Its first level needs the exp of the least decoration (10), so any drawn one levels it up.
            var landmarks = System.IO.Path.Combine(data, "tables", "LandmarkData.qlt");
            // Every Exp of 30 in the landmark table becomes 10.
            System.IO.File.WriteAllText(landmarks, System.IO.File.ReadAllText(landmarks).Replace("\"Exp\": 30", "\"Exp\": 10"));
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                GiveTheLandmarkAFreeDrawnDecoration();
                var level = Game.RunUntilFound("LandmarkLevelUpUI/LabelRightLevel", 30f).GetComponent<UILabel>().text;

                var landmark = server.Users.All.Single().Facility.Values.Single(f => f.DataId == "90100001");
                // The server records level 2, and the level-up panel shows the same.
                Assert.Equal(2, landmark.Level);
                Assert.Equal("2", level);
            }, data);
        }
    }
}
