/*
 * End-to-end tests that drive the running client and server through Game.Start and check both
 * sides. Each test may first hand over an edited copy of the master data, built by the helpers
 * below, which rewrite table text so that production and build times are short. Inside the server
 * callback a guest logs in, CloseWindows clears the opening notices, and Tap and Drag feed touch
 * input through StandIn together with UICamera notifications. Game.Run advances time between steps
 * so that requests and animations can finish. The assertions then read the server's single stored
 * user (StoredUser) and the client's UI labels.
 */
using System;
using System.IO;
using System.Linq;
using Melvator.Farm;
using Melvator.Model;
using Melvator.Schema;
using Melvator.UI.FloatingUI;
using Melvator.UI.Slot;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The farm world's jobs, by taps and drags from the player's start against the server stand-in.
    [Collection("Engine")]
    public class FarmJobTests
    {
        // The master data with the crop and the factory's product ready within seconds.
        internal static string QuickData()
        {
            // Every edit goes to the directory that Game.DataCopy returns, and the test passes
            // that same path to Game.Start, so the edits have to be made before the game starts.
            var data = Game.DataCopy();
            var items = Path.Combine(data, "tables", "ItemData.qlt");
            // This is a plain text replace, so it changes every occurrence of exactly this spacing
            // and the value 60, and leaves other values alone. The crop planted in the first test
            // ripens in 2 seconds, so Game.Run(3f) is enough.
            File.WriteAllText(items, File.ReadAllText(items).Replace("\"ProductionTime\": 60", "\"ProductionTime\": 2"));
            return data;
        }

        /// <summary>A data copy (or the given one) whose factories are built at once.</summary>
        internal static string FactoriesBuiltAtOnce(string data = null)
        {
            // A null argument makes a fresh copy. Passing a path chains the edits onto an existing
            // copy, as TwoWheatData and the locked-slot test do.
            data = data ?? Game.DataCopy();
            var facilities = Path.Combine(data, "tables", "FacilityData.qlt");
            // Every build time of 300 becomes 0, so a factory dropped from the shop is usable
            // without the build wait or its cash completion.
            File.WriteAllText(facilities, File.ReadAllText(facilities).Replace("\"BuildTime\": 300", "\"BuildTime\": 0"));
            return data;
        }

        /// <summary>
        /// Data in which factories are built at once and every initial count of 4 in UserInitData
        /// is lowered to 2. The last-crop test depends on the new farm holding only two wheat.
        /// </summary>
        static string TwoWheatData()
        {
            var data = FactoriesBuiltAtOnce();
            var init = Path.Combine(data, "tables", "UserInitData.qlt");
            // The replace hits every "Count": 4 in the file, not just one item's row.
            File.WriteAllText(init, File.ReadAllText(init).Replace("\"Count\": 4", "\"Count\": 2"));
            return data;
        }

        // The master data with an egg laid in eight seconds, time enough to feed both chickens first.
        static string EggData()
        {
            var data = Game.DataCopy();
            var items = Path.Combine(data, "tables", "ItemData.qlt");
            // The edit works line by line and only touches a line that holds both the key of item
            // 20501001 and its ProductionTime. If those two sat on different lines, nothing would
            // change. Every other item keeps its 60 seconds.
            File.WriteAllLines(items, File.ReadAllLines(items).Select(l => l.Contains("\"20501001\": {") ? l.Replace("\"ProductionTime\": 60", "\"ProductionTime\": 8") : l));
            return data;
        }

        /// <summary>
        /// Single throws unless the server holds exactly one user, so each test logs in only once.
        /// </summary>
        static UserSchema StoredUser(GameServer.Server server) { return server.Users.All.Single(); }

        [Fact]
        public void ACropDraggedFromTheFieldsMenuOntoAFieldGrowsAndIsHarvestedIntoTheStorage()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                // First, not Single, because the new farm has more than one field.
                var field = FarmObjects("03000001").First();
                Tap(field);
                // The seed comes from the menu that the tap on the field opened; MenuItem fails if
                // that menu is not showing.
                Drag(MenuItem("20100001"), field);
                Assert.True(field.transform.Find("Crop").gameObject.activeSelf);
                var planted = StoredUser(server).Facility.Values.Single(f => f.Producing.Count > 0);
                Assert.Equal("20100001", planted.Producing[0]);
                // Planting spends one seed: the new user's 4 becomes 3.
                Assert.Equal(3, StoredUser(server).GetItemCount("20100001"));

                // Three seconds is longer than the 2-second crop time set by QuickData, so the
                // crop is ripe before the harvest drag.
                Game.Run(3f);
                Tap(field);
                // The harvest entry in the floating menu is keyed by the field's own id, not by an
                // item id.
                Drag(MenuItem("03000001"), field);
                Game.Run(2f);
                Assert.False(field.transform.Find("Crop").gameObject.activeSelf);
                Assert.Equal(1, (int)StoredUser(server).Info.Exp);
                // The harvest yields two crops, so the count goes from 3 to 5, and the field's
                // queue empties.
                Assert.Equal(5, StoredUser(server).GetItemCount("20100001"));
                Assert.Empty(planted.Producing);

                CloseWindows();
                Tap(Game.RunUntilFound("Farm/02000001"));
                // Reads the label of each active storage slot, and passes if any slot shows the
                // count 5.
                Assert.Contains("5", StandIn.AllObjects.Where(g => g.activeInHierarchy && Game.PathOf(g) == "UI Root/UIManager/StorageUI/Grid/SlotPrefab(Clone)/Label").Select(g => g.GetComponent<UILabel>().text));
            }, QuickData());
        }

        [Fact]
        public void EachChickenOfTheCageTakesTheFeedDraggedOntoItAndBothEggsAreGathered()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                CloseWindows();
                var cage = FarmObjects("06000001").Single();
                // Each chicken is fed in turn. The cage is tapped again every time so that its
                // menu is open for the next drag.
                foreach (var chicken in FarmObjects("06100001"))
                {
                    Tap(cage);
                    Drag(MenuItem("20400002"), chicken);
                    // Confirms the BuyResourceUI window before the next chicken, and the wait
                    // gives the server time to answer.
                    Game.Click("UI Root/UIManager/BuyResourceUI/btnOk");
                    Game.Run(1f);
                }
                // Both chickens must be producing before time is advanced, so both eggs are
                // counted from the same wait.
                Assert.Equal(2, StoredUser(server).Facility.Values.Count(f => f.DataId == "06100001" && f.Producing.Count > 0));
                // Eight seconds matches the egg time that EggData sets.
                Game.Run(8f);
                Tap(cage);
                // Two taps on the cage, then two eggs in the user's items: one egg gathered per
                // tap.
                Tap(cage);
                Game.Run(1f);
                Assert.Equal(2, StoredUser(server).GetItemCount("20501001"));
            }, EggData());
        }

        // The farm's objects of the data id, in the order the player's `show` lists them.
        internal static GameObject[] FarmObjects(string dataId)
        {
            // Keeps active objects named after the data id whose direct parent is the object named
            // "Farm"; nested children do not count.
            Func<GameObject[]> find = () => StandIn.AllObjects.Where(g => g.activeInHierarchy && g.name == dataId && g.transform.parent != null && g.transform.parent.name == "Farm").ToArray();
            // Polls up to 100 times at 0.1 seconds each, which is 10 seconds of game time, until
            // something appears. The result can still be empty, and then the callers' Single or
            // First throws.
            for (int i = 0; i < 100 && find().Length == 0; i++) Game.Run(0.1f);
            return find();
        }

        [Fact]
        public void AnObstacleIsRemovedWithTheToolOfItsMenuBoughtForCashWhenTheUserHasNone()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                CloseWindows();
                // Takes the first child of ObstacleGroup, which is the object that must disappear
                // after the removal.
                var obstacle = Game.RunUntilFound("Farm/ObstacleGroup").transform.GetChild(0).gameObject;
                Tap(obstacle);
                // The user owns no tool, so the drag goes through the buy confirmation that is
                // clicked next.
                Drag(MenuItem("30300001"), obstacle);
                Game.Click("UI Root/UIManager/BuyResourceUI/btnOk");
                Game.Run(3f);
                Assert.False(obstacle.activeSelf);
                // Obstacles is keyed by the obstacle's group key; exactly one entry is recorded
                // for it.
                Assert.Single(StoredUser(server).Obstacles["19000001_0"]);
                Assert.Equal(18, StoredUser(server).Info.Cash);
                Assert.Equal(2, (int)StoredUser(server).Info.Exp);
                // The HUD cash label has to match the stored cash of 18.
                Assert.Equal("18", Game.Label("UI Root/FarmUI/userState/labelCash"));
            });
        }

        [Fact]
        public void AFactoryDraggedFromTheShopOntoTheFarmIsBoughtPlacedAndProducesWhatIsGathered()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                CloseWindows();
                var factory = BuyFeedMill();
                var model = StoredUser(server).Facility.Values.Single(f => f.DataId == "04000001");
                // The drop point (30, 0, 38) in world space lands the factory at column 30, row
                // 38.
                Assert.Equal(30, model.Col);
                Assert.Equal(38, model.Row);
                // The label shows the money left after the factory's price was paid.
                Assert.Equal("400", Game.Label("UI Root/FarmUI/userState/labelGameMoney"));

                // Its build of 5 minutes finished at once for a cash (the second tap confirms the spend).
                Assert.Equal(0, model.Level);
                Tap(factory);
                Game.Click("UI Root/FloatingUI/progress/btnComplete");
                Game.Click("UI Root/FloatingUI/progress/btnComplete");
                Game.Run(1f);
                // Level moves from 0 (still being built) to 1 once the completion is accepted.
                Assert.Equal(1, model.Level);
                // The completion cost one cash.
                Assert.Equal("19", Game.Label("UI Root/FarmUI/userState/labelCash"));

                Tap(factory);
                Drag(MenuItem("20400002"), factory);
                // Only the single feed is queued right after the drag, before any time passes.
                Assert.Equal(new[] { "20400002" }, model.Producing);
                // One feed takes one wheat, so the stored wheat goes from 4 to 3.
                Assert.Equal(3, StoredUser(server).GetItemCount("20100001"));
                // Two seconds covers the feed's production time from QuickData before the
                // gathering tap.
                Game.Run(2f);
                Tap(factory);
                Game.Run(2f);
                Assert.Empty(model.Producing);
                Assert.Equal(3, StoredUser(server).GetItemCount("20400002"));
                Assert.Equal(1 + 1, (int)StoredUser(server).Info.Exp); // the build's and the gather's
            }, QuickData());
        }

        // The feed mill, bought from the shop and placed at 30,38.
        internal static GameObject BuyFeedMill()
        {
            Game.Click("UI Root/FarmUI/homeContainer/BtnShop");
            // Finds the shop slot whose LabelName shows the localized name of the facility. Single
            // throws if there is no such slot or more than one.
            var slot = StandIn.AllObjects.Single(g => g.activeInHierarchy && g.GetComponent<FarmShopSlot>() != null && g.GetComponentsInChildren<UILabel>().Any(l => l.name == "LabelName" && l.text == L.Facility("04000001")));
            // The drag has no target object, so the placement depends only on the screen point of
            // world position (30, 0, 38).
            Drag(slot, Camera.main.WorldToScreenPoint(new Vector3(30, 0, 38)));
            // Single throws if the farm ends up with no feed mill or with more than one.
            return FarmObjects("04000001").Single();
        }

        [Fact]
        public void ProducingWithTheLastOfACropAsksFirstAndTheWarningsOkProducesAndClosesIt()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                CloseWindows();
                var factory = BuyFeedMill();
                var model = StoredUser(server).Facility.Values.Single(f => f.DataId == "04000001");
                // A new farm with two wheat makes two feeds; the second asks first.
                for (int i = 0; i < 2; i++)
                {
                    Tap(factory);
                    Drag(MenuItem("20400002"), factory);
                }
                // Only the first feed is queued while the warning waits for an answer.
                Assert.Single(model.Producing);
                Game.Click("ResourcesWarningUI/Btnok");
                // The warning's OK queues the second feed.
                Assert.Equal(2, model.Producing.Count);
                Assert.Null(Game.Find("ResourcesWarningUI"));
            }, TwoWheatData());
        }

        [Fact]
        public void AFactorysLockedSlotIsBoughtForCashAndItsTicketSlotOpensForASlotTicket()
        {
            // The treasure box gives the slot ticket.
            var data = Game.DataCopy();
            var rewards = Path.Combine(data, "tables", "RandomBoxRewardData.qlt");
            // Sets the weight to 0 on every Treasure reward line that does not contain 10600000,
            // so the box can only give that one reward. Rejoining the lines with "\n" rewrites the
            // file's line endings.
            File.WriteAllText(rewards, string.Join("\n", File.ReadAllLines(rewards).Select(l => l.Contains("Treasure") && !l.Contains("10600000") ? System.Text.RegularExpressions.Regex.Replace(l, "\"Weight\": \\d+", "\"Weight\": 0") : l)));
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                CloseWindows();
                // Opens the farm's treasure box and accepts the result before the factory is
                // bought and tapped.
                Game.Click("Farm/18000001");
                Game.Click("TreasureBoxUI/BtnOpen");
                Game.Click("TreasureBoxResultUI/BtnOk");
                Tap(BuyFeedMill());
                var model = StoredUser(server).Facility.Values.Single(f => f.DataId == "04000001");
                // The slot count before buying, used to check that exactly one slot was added and
                // to index the ticket slot.
                int slots = model.SlotCount;
                Assert.Equal("10", Game.Label("UI Root/FloatingUI/slot/labelSlotCash"));
                Game.Click("UI Root/FloatingUI/slot/btnBuySlot");
                Game.Run(1f);
                Assert.Equal(slots + 1, model.SlotCount);
                // The cash asserted is what remains after the 1 and the slot's price of 10 are
                // spent from 20.
                Assert.Equal(20 - 1 - 10, (int)StoredUser(server).Info.Cash);
                Game.Click("UI Root/FloatingUI/slot/btnDisposableSlot");
                Game.Run(1f);
                Assert.Equal(1, model.DisposableSlotCount);
                // Opening the ticket slot spends the single ticket from the box.
                Assert.Equal(0, StoredUser(server).Info.SlotTicket);
                // The slot after the bought ones, at index slots + 1, must be shown.
                Assert.True(Game.RunUntilFound("UI Root/FloatingUI/slot/slots[" + (slots + 1) + "]").activeSelf);
            }, FactoriesBuiltAtOnce(data));
        }

        [Fact]
        public void ALandmarksTimeReduceWindowListsTheFactoriesAndAppliesItsCutToThePickedOne()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                CloseWindows();
                // A factory has to exist so that the time-reduce window has one to list.
                BuyFeedMill();
                Game.Click("Farm/90100001");
                Game.Click("UI Root/FloatingUI/DecoInfo/BtnTimeReduce");
                // The landmark's own 1% and its first level's 5%.
                Assert.Equal("Production time -6%", Game.Label("FacilityTimeReduceSelectUI/LabelTimeReduceNoSelect"));
                // Picks the window's listed slot; this data has only the one factory.
                Game.Click("FacilityTimeReduceSelectUI/Grid/Slot(Clone)");
                Game.Click("FacilityTimeReduceSelectUI/BtnApply");
                Game.Run(1f);
                var factory = StoredUser(server).Facility.Values.Single(f => f.DataId == "04000001");
                var landmark = StoredUser(server).Facility.Single(f => f.Value.DataId == "90100001");
                Assert.Equal(landmark.Key, factory.TimeReduceDecoObjectId);
                // The feed here keeps its 60 seconds because QuickData is not applied. The cut is
                // 6% of 60, which is 3.6, and the asserted 56 shows that the cut came out as 4
                // seconds.
                Assert.Equal(60 - 4, factory.CalcProductionTime(StoredUser(server), "20400002"));
                // The apply also shows an alert.
                Assert.NotNull(Game.Find("UI Root/UIManager/AlertUI"));
            }, FactoriesBuiltAtOnce());
        }

        [Fact]
        public void APressedMenuItemShowsWhatMakingItTakesAgainstWhatTheUserHas()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                CloseWindows();
                Tap(FarmObjects("06000001").Single());
                // A press with no release, so the tooltip stays open while it is read.
                UICamera.Notify(MenuItem("20400002"), "OnPress", true);
                Game.Run(0.2f);
                Assert.Equal(L.Item("20400002"), Game.Label("UI Root/FloatingUI/tooltip/labelTitle"));
                // A feed takes one wheat; the new farm has four.
                Assert.Equal("4/1", Game.Label("UI Root/FloatingUI/tooltip/materialCounts[0]"));
            });
        }

        [Fact]
        public void ACropTheUserLacksIsPlantedFreeAndTheFreeCropWindowSaysSo()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                CloseWindows();
                var field = FarmObjects("03000001").First();
                Tap(field);
                // The user has none of this crop, and the planting still goes through.
                Drag(MenuItem("20100002"), field);
                Assert.Contains(StoredUser(server).Facility.Values, f => f.Producing.Contains("20100002"));
                // The window announcing the free crop closes on its OK.
                Game.Click("UI Root/UIManager/FreeCropsUI/BtnOk");
                Assert.Null(Game.Find("UI Root/UIManager/FreeCropsUI"));
            });
        }

        [Fact]
        public void ADecoBoughtFromTheShopIsPlacedAndMovedInEditModeByDraggingIt()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                CloseWindows();
                Game.Click("UI Root/FarmUI/homeContainer/BtnShop");
                // Switches to the shop tab that lists the decoration.
                Game.Click("UI Root/FarmUI/bottom/shop/tabs[5]");
                var slot = StandIn.AllObjects.Single(g => g.activeInHierarchy && g.GetComponent<FarmShopSlot>() != null && g.GetComponentsInChildren<UILabel>().Any(l => l.name == "LabelName" && l.text == L.Facility("90000001")));
                Drag(slot, Camera.main.WorldToScreenPoint(new Vector3(32, 0, 38)));
                var model = StoredUser(server).Facility.Values.Single(f => f.DataId == "90000001");
                // The drop point (32, 0, 38) becomes column 32, row 38.
                Assert.Equal(new[] { 32, 38 }, new[] { model.Col, model.Row });
                Assert.Equal("490", Game.Label("UI Root/FarmUI/userState/labelGameMoney"));

                Game.Click("UI Root/FarmUI/homeContainer/BtnEdit");
                var deco = FarmObjects("90000001").Single();
                // Selects the decoration in edit mode before it is dragged.
                Game.Click(deco);
                Drag(deco, Camera.main.WorldToScreenPoint(new Vector3(34, 0, 38)));
                // The move is only sent when BtnLand confirms it; the following wait lets the
                // stored column change to 34.
                Game.Click("UI Root/FloatingUI/EditMode/BtnLand");
                Game.Run(1f);
                Assert.Equal(new[] { 34, 38 }, new[] { model.Col, model.Row });
                // The scene object moves with the model, with one world unit per column.
                Assert.Equal(34f, deco.transform.position.x);
                // Leaves edit mode so the farm is back in its normal state.
                Game.Click("UI Root/FarmUI/BtnEditModeOff");
            }, QuickData());
        }

        [Fact]
        public void TheNewFarmsBrokenMineIsRepairedThenMinesJewelsWithAPickaxeBoughtForCashWhichATapGathers()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                CloseWindows();
                var model = StoredUser(server).Facility.Values.Single(f => f.DataId == "17000003");
                // Level 0 is the mine as the new farm gives it, before the repair.
                Assert.Equal(0, model.Level);
                Tap(Game.RunUntilFound("Farm/17000003"));
                Assert.Equal("100", Game.Label("RepairUI/LabelPrice"));
                Game.Click("RepairUI/BtnOk");
                // The repair started: a production timestamp is now set.
                Assert.True(model.ProducingAt > 0);
                Assert.Equal("400", Game.Label("UI Root/FarmUI/userState/labelGameMoney"));

                Tap(Game.RunUntilFound("Farm/17000003"));
                // Finishes the repair at once; here one click is enough.
                Game.Click("UI Root/FloatingUI/progress/btnComplete");
                Game.Run(1f);
                Assert.Equal(1, model.Level);
                // The completion's cash price leaves 18.
                Assert.Equal(18, StoredUser(server).Info.Cash);

                // A pickaxe worth 10 mines two jewels worth 5; each tap gathers one.
                Tap(Game.RunUntilFound("Farm/17000003"));
                Drag(MenuItem("30300002"), Game.RunUntilFound("Farm/17000003"));
                // Confirms buying the pickaxe, which the user does not own.
                Game.Click("UI Root/UIManager/BuyResourceUI/btnOk");
                // Four seconds lets the mining run before its products are checked.
                Game.Run(4f);
                Assert.Equal(new[] { "20602000", "20602000" }, model.Producing);
                // Buying the pickaxe takes the cash from 18 down to 16.
                Assert.Equal(16, StoredUser(server).Info.Cash);
                Tap(Game.RunUntilFound("Farm/17000003"));
                // Each tap gathers one jewel, so two taps empty the queue and leave two jewels.
                Tap(Game.RunUntilFound("Farm/17000003"));
                Assert.Empty(model.Producing);
                Assert.Equal(2, StoredUser(server).GetItemCount("20602000"));
            });
        }

        [Fact]
        public void AFruitTreeBoughtFromTheShopRipensAndItsFruitIsHarvestedWithTheBasket()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                CloseWindows();
                Game.Click("UI Root/FarmUI/homeContainer/BtnShop");
                // Opens the shop tab whose first listed item is the tree.
                Game.Click("UI Root/FarmUI/bottom/shop/tabs[2]");
                Drag(Game.RunUntilFound("UI Root/FarmUI/bottom/shop/list/scrollView/item index:0"), Camera.main.WorldToScreenPoint(new Vector3(30, 0, 38)));
                var model = StoredUser(server).Facility.Values.Single(f => f.DataId == "05000001");
                // The tree starts producing fruit as soon as it is placed, with no action from the
                // player.
                Assert.Equal(new[] { "20200001" }, model.Producing);
                Assert.Equal("450", Game.Label("UI Root/FarmUI/userState/labelGameMoney"));

                Game.Run(3f);
                var tree = FarmObjects("05000001").Single();
                Tap(tree);
                // The basket entry of the tree's menu harvests it.
                Drag(MenuItem("6101"), tree);
                Assert.Equal(1, StoredUser(server).GetItemCount("20200001"));
                Assert.Equal(1, model.Level);
                // After the harvest the tree has level 1 and has started its next fruit.
                Assert.Equal(new[] { "20200001" }, model.Producing);
            }, QuickData());
        }

        [Fact]
        public void ABeeBoughtIntoABoughtHiveIsFedACropAndItsHoneyGatheredFromTheHive()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                CloseWindows();
                Game.Click("UI Root/FarmUI/homeContainer/BtnShop");
                // Opens the shop tab whose second listed item is the hive.
                Game.Click("UI Root/FarmUI/bottom/shop/tabs[1]");
                Drag(Game.RunUntilFound("UI Root/FarmUI/bottom/shop/list/scrollView/item index:1"), Camera.main.WorldToScreenPoint(new Vector3(30, 0, 38)));
                var hive = FarmObjects("06000004").Single();
                // The empty hive opens the livestock shop, whose bee is dropped onto it.
                Tap(hive);
                Drag(Game.RunUntilFound("UI Root/FarmUI/bottom/shop/list/scrollView/item index:2"), hive);
                var bee = StoredUser(server).Facility.Values.Single(f => f.DataId == "06100004");
                // The hive's Livestocks holds exactly the bee's object id, which links the bee to
                // this hive.
                Assert.Equal(new[] { StoredUser(server).Facility.Single(f => f.Value.DataId == "06100004").Key }, StoredUser(server).Facility.Values.Single(f => f.DataId == "06000004").Livestocks);
                Assert.Equal("380", Game.Label("UI Root/FarmUI/userState/labelGameMoney"));

                Tap(hive);
                // The crop is dropped onto the bee, not onto the hive, using the menu that the tap
                // on the hive opened.
                Drag(MenuItem("20100001"), FarmObjects("06100004").Single());
                // Feeding one crop queues one honey, and the crops go from 4 to 3.
                Assert.Equal(new[] { "20501004" }, bee.Producing);
                Assert.Equal(3, StoredUser(server).GetItemCount("20100001"));
                Game.Run(3f);
                // The tap on the hive, not on the bee, gathers the honey.
                Tap(hive);
                Assert.Empty(bee.Producing);
                Assert.Equal(1, StoredUser(server).GetItemCount("20501004"));
            }, QuickData());
        }

        [Fact]
        public void AGiftBoxBoughtAtThePostIsDeliveredByThePelicanAndTakenInFromThePostBox()
        {
            // The box priced at no gift coins, which a new user has none of.
            var data = Game.DataCopy();
            var settings = Path.Combine(data, "tables", "SettingData.qlt");
            // String.Replace inserts the setting row after every "{" followed by "\n" in the file,
            // so the edit only works when the file uses "\n" line endings.
            File.WriteAllText(settings, File.ReadAllText(settings).Replace("{\n", "{\n  \"GiftBoxExchangeRequiredCoin\": {\"Id\": \"GiftBoxExchangeRequiredCoin\", \"Value\": \"0\"},\n"));
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                CloseWindows();
                Tap(Game.RunUntilFound("Farm/PostMail"));
                Game.Click("PostUI/BtnBuyGiftBox");
                Game.Run(1f);
                // After one second the pelican has finished, and the gift box already waits on the
                // user.
                Assert.False(Melvator.Farm.Farm.Instance.pelican.IsDelivering);
                Assert.Single(StoredUser(server).GiftBoxItem);
                Tap(Game.RunUntilFound("Farm/PostBox"));
                // Taking the box from the PostBox clears GiftBoxItem to null, and the reward
                // window opens.
                Assert.Null(StoredUser(server).GiftBoxItem);
                Assert.NotNull(Game.RunUntilFound("UI Root/UIManager/RewardReceiveUI"));
                // The PostBox object leaves the farm once it is emptied.
                Assert.Null(Game.Find("Farm/PostBox"));
            }, data);
        }

        // The windows that opened over the farm (event notices), closed by the back button.
        internal static void CloseWindows()
        {
            // Presses Escape at most five times, waiting 0.5 seconds each time, and stops as soon
            // as UIManager reports no open window. A sixth window would stay open.
            for (int i = 0; i < 5 && Melvator.UI.UIManager.Instance.GetOpenUICount() > 0; i++)
            {
                StandIn.PressKey(KeyCode.Escape);
                Game.Run(0.5f);
            }
        }

        // The floating menu's item of the item (or, to harvest, the facility) id.
        internal static GameObject MenuItem(string id)
        {
            // Single throws unless exactly one active menu item carries the id, so the menu has to
            // be open, for example after a Tap.
            return UnityEngine.Object.FindObjectsOfType<FloatingMenuItem>().Single(i => i.gameObject.activeInHierarchy && i.ItemId == id).gameObject;
        }

        // A finger put down on the object and lifted, as the player's tap command does.
        internal static void Tap(GameObject target)
        {
            // Selects the target first, so the press and click that follow are sent to it.
            UICamera.selectedObject = target;
            StandIn.Touch(ScreenPoint(target), true);
            UICamera.Notify(target, "OnPress", true);
            // The 0.1-second hold between press and release keeps the touch short enough to count
            // as a tap.
            Game.Run(0.1f);
            StandIn.Touch(ScreenPoint(target), false);
            UICamera.Notify(target, "OnPress", false);
            UICamera.Notify(target, "OnClick", null);
            // The closing wait lets the menu or window opened by the tap appear before the next
            // step.
            Game.Run(0.5f);
        }

        // A finger pressed on the object, moved to the screen point and lifted there, as the player's drag command does.
        internal static void Drag(GameObject source, GameObject target) { Drag(source, ScreenPoint(target), target); }

        /// <summary>
        /// Sends the sequence press, drag start, move, drag, drag end, release, and then OnDrop on
        /// the target only when a target was given. Shop placements pass only a screen point, so
        /// for them the drop position decides where the object goes.
        /// </summary>
        internal static void Drag(GameObject source, Vector3 to, GameObject target = null)
        {
            UICamera.selectedObject = source;
            StandIn.Touch(ScreenPoint(source), true);
            UICamera.Notify(source, "OnPress", true);
            UICamera.Notify(source, "OnDragStart", null);
            Game.Run(0.2f);
            StandIn.Touch(to, true);
            // The drag reports a zero delta; the move itself comes from the touch at the point the
            // finger moved to.
            UICamera.Notify(source, "OnDrag", Vector2.zero);
            Game.Run(0.2f);
            UICamera.Notify(source, "OnDragEnd", null);
            StandIn.Touch(to, false);
            UICamera.Notify(source, "OnPress", false);
            if (target != null) UICamera.Notify(target, "OnDrop", source);
            // The one-second wait gives time for the action's request and its answer.
            Game.Run(1f);
        }

        static Vector3 ScreenPoint(GameObject go)
        {
            // Objects under a UIRoot are on the UI layer and are projected with
            // UICamera.currentCamera; farm objects use Camera.main.
            var camera = go.GetComponentInParent<UIRoot>() != null ? UICamera.currentCamera : Camera.main;
            return camera.WorldToScreenPoint(go.transform.position);
        }
    }
}
