/*
 * Plays the market, the storage, the roadside shop and the paid shops through taps and clicks,
 * checking each change in the server's stored user and in the labels on screen. Each test starts
 * the game, logs in a fresh guest and closes the windows of the first login with Escape. Some
 * start from a copy of the master data in which one value is replaced through DataWith. The
 * numbers checked build on the guest's start of 500 game money, 20 cash and 4 of item 20100001,
 * the wheat. Tap, Press, Child and ShopSlot are the shared steps for reaching and working the
 * windows' parts.
 */
using System.IO;
using System.Linq;
using Melvator.Schema;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The shops and the storage, by taps from the player's start against the server stand-in.
    [Collection("Engine")]
    public class ShopJobTests
    {
        const string Market = "UI Root/UIManager/MarketUI";
        const string Shop = "UI Root/UIManager/RoadSideShopUI";
        const string Select = "UI Root/UIManager/RoadSideShopSelectUI";
        const string Storage = "UI Root/UIManager/StorageUI";

        /// <summary>
        /// The tests log in one guest, so Single returns that guest's record and throws if there
        /// are none or several.
        /// </summary>
        static UserSchema StoredUser(GameServer.Server server) { return server.Users.All.Single(); }

        // The master data with a setting or starting value changed.
        static string DataWith(string table, string from, string to)
        {
            // The copy is edited in place; string.Replace leaves the table as it was when from
            // isn't found, so a wrong from shows only when a check fails.
            var data = Game.DataCopy();
            var path = Path.Combine(data, "tables", table);
            File.WriteAllText(path, File.ReadAllText(path).Replace(from, to));
            return data;
        }

        // A finger put down on the object and lifted a moment later, as the player's tap command does.
        static void Tap(GameObject target)
        {
            // Unlike Press, this ends with a click; the 0.3 second hold and the 0.5 seconds after
            // give the object time to react.
            UICamera.Notify(target, "OnPress", true);
            Game.Run(0.3f);
            UICamera.Notify(target, "OnPress", false);
            Game.Click(target);
            Game.Run(0.5f);
        }

        // A finger put down on the button and lifted at once, as the player's tap command does: a - or + counts one step.
        static void Press(string path)
        {
            // No click is sent, only the press and the release.
            var button = Game.RunUntilFound(path);
            UICamera.Notify(button, "OnPress", true);
            Game.Run(0.1f);
            UICamera.Notify(button, "OnPress", false);
            Game.Run(0.1f);
        }

        // A new guest on the farm, with the windows the farm opens at the first login (the events' news) closed by the back button.
        static void LoginAsNewGuest()
        {
            Game.LoginAsNewGuest();
            // At most five Escape presses, one second apart, stopping once no window is open.
            for (int i = 0; i < 5 && Melvator.UI.UIManager.Instance.GetOpenUICount() > 0; i++)
            {
                StandIn.PressKey(KeyCode.Escape);
                Game.Run(1f);
            }
        }

        /// <summary>
        /// The index follows the order of the transform's children.
        /// </summary>
        static GameObject Child(string path, int index) { return Game.RunUntilFound(path).transform.GetChild(index).gameObject; }

        /// <summary>
        /// The index counts only the children carrying a RoadSideShopSlot.
        /// </summary>
        static GameObject ShopSlot(int index) { return Game.RunUntilFound(Shop + "/Grid").GetComponentsInChildren<Melvator.UI.Slot.RoadSideShopSlot>()[index].gameObject; }

        [Fact]
        public void TheMarketSellsAnOfferAndAnExtraSlotRefreshesForCashAndSendsAGuestShortOfCashToTheCashShop()
        {
            Game.Start(server =>
            {
                LoginAsNewGuest();
                Tap(Game.RunUntilFound("Farm/17000006"));
                Game.RunUntilFound(Market);
                Game.Run(1f);
                var user = StoredUser(server);
                // The guest's market has six offers; the grid's seventh child is the place for
                // buying an extra slot.
                Assert.Equal(6, user.Market.Count);
                Assert.Equal(7, Game.Find(Market + "/Grid").transform.childCount);

                var offer = user.Market[0];
                // Buying offer 0 takes its price from the 500 game money and adds its data's Count
                // to the item held.
                int count = user.GetItemCount(offer.Data.DataId), price = offer.Price;
                Game.Click(Child(Market + "/Grid", 0).transform.Find("BtnBox").gameObject);
                Assert.True(offer.IsPurchased);
                Assert.Equal(500 - price, (int)user.Info.GameMoney);
                Assert.Equal(count + offer.Data.Count, user.GetItemCount(offer.Data.DataId));
                Assert.True(Child(Market + "/Grid", 0).transform.Find("Sold").gameObject.activeSelf);
                Assert.Equal((500 - price).ToString(), Game.Label("UI Root/FarmUI/userState/labelGameMoney"));

                // Cash is spent at the second tap; the extra slot costs the first price of MarketSlotPriceList.
                var add = Child(Market + "/Grid", 6).transform.Find("BtnBox").gameObject;
                Game.Click(add);
                Game.Click(add);
                Game.Run(1f);
                // The data edit raises the starting cash from 20 to 60, so 50 left means the slot
                // took 10; the next place, now at grid index 7, asks 20.
                Assert.Equal(7, user.Market.Count);
                Assert.True(user.Market[6].IsPaid);
                Assert.Equal(50, (int)user.Info.Cash);
                Assert.Equal("20", Child(Market + "/Grid", 7).transform.Find("LabelCash").GetComponent<UILabel>().text);

                // The refresh cost is read from its label and paid at the second tap, after which
                // all seven offers are unbought.
                int cost = int.Parse(Game.Label(Market + "/LabelRefreshCost"));
                Game.Click(Market + "/BtnRefresh");
                Game.Click(Market + "/BtnRefresh");
                Game.Run(1f);
                Assert.Equal(50 - cost, (int)user.Info.Cash);
                Assert.Equal(7, user.Market.Count(m => !m.IsPurchased));
                Assert.Equal((50 - cost).ToString(), Game.Label("UI Root/FarmUI/userState/labelCash"));

                // Tapping the place for 20 with 50 - cost left buys nothing: the cash shop opens
                // within five seconds and the market keeps seven offers.
                Game.Click(Child(Market + "/Grid", 7).transform.Find("BtnBox").gameObject);
                Assert.NotNull(Game.RunUntilFound("UI Root/UIManager/CashShopEventUI", 5f));
                Assert.Equal(7, user.Market.Count);
            }, DataWith("UserInitData.qlt", "\"Cash\": 20", "\"Cash\": 60"));
        }

        [Fact]
        public void TheStorageShowsWhatItHoldsBuysTheMissingMaterialAndExpandsWithIt()
        {
            Game.Start(server =>
            {
                LoginAsNewGuest();
                var user = StoredUser(server);
                Tap(Game.RunUntilFound("Farm/02000001"));
                // The storage's first item shows the guest's 4.
                Assert.Equal("4", Child(Storage + "/Grid", 0).transform.Find("Label").GetComponent<UILabel>().text);

                Game.Click(Storage + "/btnExtend");
                // Extending needs one of item 20500001 and the guest has 0 of 1; the count is
                // framed in color tags that change once the material is held.
                Assert.Equal("[FD0000FF]0[59382BFF]/1", Game.Label(Storage + "/materials/Material/labelCount"));
                Game.Click(Storage + "/materials/Material/buy/btnBuy");
                Assert.Equal("5", Game.Label("UI Root/UIManager/BuyResourceUI/labelCash"));
                Game.Click("UI Root/UIManager/BuyResourceUI/btnOk");
                Game.Run(1f);
                // The material costs 5 cash, 20 - 5 = 15, and the count becomes 1 of 1.
                Assert.Equal(15, (int)user.Info.Cash);
                Assert.Equal(1, user.GetItemCount("20500001"));
                Assert.Equal("[50BB2FFF]1[59382BFF]/1", Game.Label(Storage + "/materials/Material/labelCount"));

                Game.Click(Storage + "/btnExtend");
                Game.Run(1f);
                // The second extend uses the material up, raises the storage to level 2 and
                // reports a capacity of 75.
                Assert.Equal(2, user.Warehouse["02000001"].Level);
                Assert.Equal(0, user.GetItemCount("20500001"));
                Assert.Equal("75", Game.Label("UI Root/UIManager/WarehouseExtendResultUI/LabelNewCapacity"));
            });
        }

        [Fact]
        public void AnItemTappedInTheStorageIsSoldFromTheTooltipByTheAmountChosen()
        {
            Game.Start(server =>
            {
                LoginAsNewGuest();
                var user = StoredUser(server);
                Tap(Game.RunUntilFound("Farm/02000001"));
                Game.Click(Child(Storage + "/Grid", 0));
                const string Sale = "UI Root/FloatingUI/tooltip/tooltipShop";
                // The tooltip starts at 2 of the 4 held; one press of + makes 3 for a price of 3,
                // so the sale leaves 4 - 3 = 1 and 500 + 3 = 503 game money.
                Assert.Equal("x2", Game.Label(Sale + "/LabelAmountCount"));
                Press(Sale + "/AmountBtnPlus");
                Assert.Equal("3", Game.Label(Sale + "/LabelPriceCount"));
                Game.Click(Sale + "/BtnSell");
                Game.Run(1f);
                Assert.Equal(new[] { 1, 503 }, new[] { user.GetItemCount("20100001"), (int)user.Info.GameMoney });
                Assert.Null(Game.Find(Sale));
                Assert.Equal("1", Child(Storage + "/Grid", 0).transform.Find("Label").GetComponent<UILabel>().text);
                Assert.Equal("503", Game.Label("UI Root/FarmUI/userState/labelGameMoney"));
            });
        }

        [Fact]
        public void TheSpecialStorageShowsTheMaterialsItHoldsAndCloses()
        {
            Game.Start(server =>
            {
                LoginAsNewGuest();
                Tap(Game.RunUntilFound("Farm/02000002"));
                const string Special = "UI Root/UIManager/StorageSpecialUI";
                // The data edit adds 2 of item 20500001 after the starting items, so the special
                // storage reads 2/50.
                Assert.Equal("2/50", Game.Label(Special + "/LabelCount"));
                Assert.Equal("2", Child(Special + "/Grid", 0).transform.Find("Label").GetComponent<UILabel>().text);
                Game.Click(Special + "/BtnClose");
                Assert.Null(Game.Find(Special));
            }, DataWith("UserInitData.qlt", "\"Count\": 4 }", "\"Count\": 4 }, { \"DataId\": \"20500001\", \"Count\": 2 }"));
        }

        [Fact]
        public void AFactoryOfTheSecondSetIsBoughtFromTheFarmShopAfterItsWindowAsks()
        {
            Game.Start(server =>
            {
                LoginAsNewGuest();
                Game.Click("UI Root/FarmUI/homeContainer/BtnShop");
                // Dropping the list's item at index 3 on the field at column 30, row 38 only opens
                // a window asking first: nothing is stored until its OK.
                FarmJobTests.Drag(Game.RunUntilFound("UI Root/FarmUI/bottom/shop/list/scrollView/item index:3"), Camera.main.WorldToScreenPoint(new Vector3(30, 0, 38)));
                Assert.Empty(StoredUser(server).Facility.Values.Where(f => f.DataId == "04000003"));
                Game.Click("UI Root/UIManager/BuySpecialFacilityUI/btnOk");
                Game.Run(1f);
                Assert.Null(Game.Find("UI Root/UIManager/BuySpecialFacilityUI"));
                var factory = StoredUser(server).Facility.Values.Single(f => f.DataId == "04000003");
                // The factory stands where it was dropped with one slot, and the money drops from
                // 500 to 400.
                Assert.Equal(new[] { 30, 38, 1 }, new[] { factory.Col, factory.Row, factory.SlotCount });
                Assert.Equal("400", Game.Label("UI Root/FarmUI/userState/labelGameMoney"));
            });
        }

        [Fact]
        public void TheProfileShowsTheCashHeldPaidAndFree()
        {
            Game.Start(server =>
            {
                LoginAsNewGuest();
                Game.Click("userState/BtnProfile");
                Game.Click("ProfileUI/BtnCashInfo");
                const string Info = "UI Root/UIManager/OptionCashInfoUI";
                // A new guest holds 0 paid and 20 free cash, 20 in all.
                Assert.Equal(new[] { "0", "20", "20" }, new[] { "PaidCash", "FreeCash", "Total" }.Select(l => Game.Label(Info + "/LabelCount" + l)));
                Game.Click(Info + "/BtnClose");
                Assert.Null(Game.Find(Info));
            });
        }

        [Fact]
        public void TheGreenPointsShowWhatAddsAndUsesThemAndAFacilityLackingThemSendsToTheDecos()
        {
            Game.Start(server =>
            {
                LoginAsNewGuest();
                Game.Click("UI Root/FarmUI/homeContainer/BtnShop");
                Game.Click("UI Root/FarmUI/bottom/shop/tabs[5]");
                Game.Click("UI Root/FarmUI/bottom/DPContainer");
                const string Info = "UI Root/UIManager/DPGreenPointInfoUI";
                // The data edit inserts ShowGreenPointContainerLevel at 1 ahead of AdvUnlockLevel,
                // so the container can be tapped at the guest's first level.
                Assert.Equal(new[] { "1", "15", "10", "0" }, new[] { "DecoDP1", "FacilityDP1", "TotalDP1", "UsingDP1" }.Select(l => Game.Label(Info + "/Label" + l)));
                Game.Click(Info + "/BtnClose");
                Assert.Null(Game.Find(Info));

                // The factory uses 15 of the landmark's 10 points.
                Game.Click("UI Root/FarmUI/bottom/shop/tabs[0]");
                FarmJobTests.Drag(Game.RunUntilFound("UI Root/FarmUI/bottom/shop/list/scrollView/item index:4"), Camera.main.WorldToScreenPoint(new Vector3(30, 0, 38)));
                // Choosing the shop closes the window without placing the facility or spending any
                // money.
                Assert.Equal("5", Game.Label("UI Root/UIManager/DPConfirmUI/LabelDPLack"));
                Game.Click("UI Root/UIManager/DPConfirmUI/BtnShop");
                Assert.Null(Game.Find("UI Root/UIManager/DPConfirmUI"));
                Assert.Empty(StoredUser(server).Facility.Values.Where(f => f.DataId == "04000004"));
                Assert.Equal("500", Game.Label("UI Root/FarmUI/userState/labelGameMoney"));
            }, DataWith("SettingData.qlt", "  \"AdvUnlockLevel\"", "  \"ShowGreenPointContainerLevel\": { \"Id\": \"ShowGreenPointContainerLevel\", \"Value\": \"1\" },\n  \"AdvUnlockLevel\""));
        }

        [Fact]
        public void TheCashShopEventsSpecialBonusOpensFromTheFarmAndFromTheEventsShop()
        {
            Game.Start(server =>
            {
                LoginAsNewGuest();
                const string Bonus = "UI Root/UIManager/SpecialBonusUI";
                Game.Click("UI Root/FarmUI/BtnCashShopEvent");
                // The bonus window's one slot shows an icon whose sprite is named 20602000.
                Assert.Equal("20602000", Game.RunUntilFound(Bonus + "/grid/slotPrefab(Clone)/iconItem").GetComponent<UISprite>().spriteName);
                Game.Click(Bonus + "/BtnOpenShop");
                Assert.Null(Game.Find(Bonus));
                // The shop's info button closes the shop, and the bonus window is open again until
                // its close button is clicked.
                Game.Click("UI Root/UIManager/CashShopEventUI/BtnInfo");
                Assert.Null(Game.Find("UI Root/UIManager/CashShopEventUI"));
                Game.Click(Bonus + "/BtnClose");
                Assert.Null(Game.Find(Bonus));
            });
        }

        [Fact]
        public void APurchaseInTheCashShopOrTheGameMoneyShopEndsUnpaidAndGivesNothing()
        {
            Game.Start(server =>
            {
                LoginAsNewGuest();
                var user = StoredUser(server);
                Game.Click("UI Root/FarmUI/userState/CashAddBtn");
                Assert.Equal("+5", Game.Label("UI Root/UIManager/CashShopEventUI/Slot1/labelBonus"));
                Game.Click("UI Root/UIManager/CashShopEventUI/Slot1");
                Game.Run(1f);
                // The purchase ends with failure code 3 in the alert.
                Assert.Equal("The purchase failed (3).", Game.Label("UI Root/UIManager/AlertUI/labelText"));
                Game.Click("UI Root/UIManager/AlertUI/btnOk");
                Game.Click("UI Root/UIManager/CashShopEventUI/BtnClose");

                Game.Click("UI Root/FarmUI/userState/GoldContainer/BtnAdd");
                Assert.Equal("1000", Game.Label("UI Root/UIManager/GameMoneyShopUI/Slot0/labelCount"));
                Game.Click("UI Root/UIManager/GameMoneyShopUI/Slot0");
                Game.Run(1f);
                Assert.Equal("The purchase failed (3).", Game.Label("UI Root/UIManager/AlertUI/labelText"));
                // After both failures the stored user and the labels still show 20 cash and 500
                // game money.
                Assert.Equal(new[] { 20, 500 }, new[] { (int)user.Info.Cash, (int)user.Info.GameMoney });
                Assert.Equal(new[] { "20", "500" }, new[] { Game.Label("UI Root/FarmUI/userState/labelCash"), Game.Label("UI Root/FarmUI/userState/labelGameMoney") });
            });
        }

        // Lists half the guest's wheat (2 of 4, at the default price of 2 each) in the first place of the roadside shop.
        static void ListWheat(UserSchema user)
        {
            Tap(Game.RunUntilFound("Farm/RoadsideShop"));
            Game.Click(ShopSlot(0));
            // Item index 0 of the list is the wheat, whose amount starts at x2.
            Game.Click(Select + "/List/scrollView/item index:0");
            Assert.Equal("x2", Game.Label(Select + "/LabelAmountCount"));
            Game.Click(Select + "/BtnEntry");
            Game.Run(1f);
            Assert.Equal(2, user.GetItemCount("20100001"));
            Assert.Equal("x2", ShopSlot(0).transform.Find("ContainerItem/LabelQuantity").GetComponent<UILabel>().text);
        }

        [Fact]
        public void AnItemListedInTheRoadsideShopIsBoughtByANeighbourAndItsMoneyGathered()
        {
            Game.Start(server =>
            {
                LoginAsNewGuest();
                var user = StoredUser(server);
                // Half the wheat (2 for 2 coins each) and one more, its price following; then a coin more.
                Tap(Game.RunUntilFound("Farm/RoadsideShop"));
                Game.Click(ShopSlot(0));
                Game.Click(Select + "/List/scrollView/item index:0");
                // One press of the amount + lists 3 and the price label then reads x6; one press
                // of the price + makes 7, leaving 4 - 3 = 1 wheat.
                Press(Select + "/AmountBtnPlus");
                Assert.Equal("x6", Game.Label(Select + "/LabelPriceCount"));
                Press(Select + "/PriceBtnPlus");
                Game.Click(Select + "/BtnEntry");
                Game.Run(1f);
                var listed = server.Users.Shop(user.UserId)[0];
                Assert.Equal(new[] { 3, 7, 1 }, new[] { (int)listed.Quantity, (int)listed.Price, user.GetItemCount("20100001") });

                // A minute later a neighbour who takes vegetables buys it, as polling tells.
                listed.EntryAt -= GameServer.UserShopRules.NpcBuySeconds;
                // Moving EntryAt back by NpcBuySeconds ages the listing, so the neighbour npc01
                // buys it while three seconds are stepped.
                Game.Run(3f);
                Assert.Equal("npc01", (string)listed.BuyerUserId);
                // The sale counts toward the week's roadside shop ranking.
                Assert.Equal(1, GameServer.SeveralRankRules.Of(user).Scores[(int)Melvator.Types.SeveralRankType.UserShopSell]);
                Game.Click(Shop + "/BtnClose");
                Tap(Game.RunUntilFound("Farm/RoadsideShop"));
                Assert.True(ShopSlot(0).transform.Find("ContainerItem/Sold").gameObject.activeSelf);
                Assert.Equal("Greg", ShopSlot(0).transform.Find("ContainerItem/LabelBuyer").GetComponent<UILabel>().text);

                // Tapping the sold place gathers its 7 coins, 500 + 7 = 507, on the server, in the
                // client's User and on the label, and leaves the place empty.
                Game.Click(ShopSlot(0));
                Game.Run(1f);
                Assert.Equal(507, (int)user.Info.GameMoney);
                Assert.Equal(507, (int)Melvator.Farm.User.Instance.Info.GameMoney);
                Assert.Equal("507", Game.Label("UI Root/FarmUI/userState/labelGameMoney"));
                Assert.True(listed.IsEmpty);
                Assert.True(ShopSlot(0).transform.Find("ContainerEmpty").gameObject.activeSelf);
            }, DataWith("SettingData.qlt", "\"Value\": \"45\"", "\"Value\": \"1\""));
        }

        [Fact]
        public void AGuestVisitingANeighboursRoadsideShopBuysItsListingForGameMoney()
        {
            Game.Start(server =>
            {
                LoginAsNewGuest();
                var user = StoredUser(server);
                // The neighbour's listing is put straight into the server's shop at place 1: 3
                // wheat for 6.
                var listing = new Melvator.Model.UserShopModel { ItemID = "20100001", Quantity = 3, Price = 6, SlotIndex = 1, EntryAt = Melvator.Util.Timer.GetTimestamp() };
                server.Users.Shop("npc01")[1] = listing;

                // The pamphlet's visit: the neighbour's farm with its roadside shop open.
                Melvator.UnityUtils.FriendVisitHelper.Visit("npc01", true);
                // Up to 20 seconds for the visit to load, until the button for going home appears.
                Game.RunUntilFound(Shop + "/btnReturnHome", 20f);
                Game.Run(1f);
                Assert.Equal("x3", ShopSlot(1).transform.Find("ContainerItem/LabelQuantity").GetComponent<UILabel>().text);
                Game.Click(ShopSlot(1));
                Game.Run(1f);
                // The guest is recorded as buyer and the goods move: 500 - 6 = 494 game money, 4 +
                // 3 = 7 wheat.
                Assert.Equal(user.UserId, (string)listing.BuyerUserId);
                Assert.Equal(494, (int)user.Info.GameMoney);
                Assert.Equal(7, user.GetItemCount("20100001"));
                Assert.True(ShopSlot(1).transform.Find("ContainerItem/Sold").gameObject.activeSelf);
                Assert.Equal("494", Game.Label("UI Root/FarmUI/userState/labelGameMoney"));
            });
        }

        [Fact]
        public void TheRoadsideShopBuysTheAdvertisementsWaitAndAPlaceForCashAndTakesAListingDown()
        {
            Game.Start(server =>
            {
                LoginAsNewGuest();
                var user = StoredUser(server);
                ListWheat(user);
                // Listing used the free advertisement, which set LastAdvertiseAt.
                Assert.True(user.Info.LastAdvertiseAt > 0);

                // The free advertisement is used: the next listing offers to buy the wait, cash at the second tap.
                Game.Click(ShopSlot(1));
                Game.Run(1f);
                Assert.Equal("1", Game.Label(Select + "/LabelAdCash"));
                Game.Click(Select + "/BtnAdvertiseCash");
                Game.Click(Select + "/BtnAdvertiseCash");
                Game.Run(1f);
                // The wait cost 1 cash, 20 - 1 = 19, and the advertise button is shown again.
                Assert.Equal(19, (int)user.Info.Cash);
                Assert.NotNull(Game.Find(Select + "/BtnAdvertise"));
                Game.Click(Select + "/BtnClose");

                Game.Click(Shop + "/SlotAdd");
                Game.Run(1f);
                // One more place costs 5 cash, 19 - 5 = 14, counts one expansion and makes the
                // grid 6 children.
                Assert.Equal(1, user.UserShopExpand);
                Assert.Equal(14, (int)user.Info.Cash);
                Assert.Equal("14", Game.Label("UI Root/FarmUI/userState/labelCash"));
                Assert.Equal(6, Game.Find(Shop + "/Grid").transform.childCount);

                // Taking the listing down leaves its items sold off.
                Game.Click(ShopSlot(0));
                Game.Click("UI Root/UIManager/ConfirmUI/btnOk");
                Game.Run(1f);
                Assert.True(server.Users.Shop(user.UserId)[0].IsEmpty);
                // Only the 2 wheat left after listing are held; the 2 listed ones don't come back.
                Assert.Equal(2, user.GetItemCount("20100001"));
                Assert.True(ShopSlot(0).transform.Find("ContainerEmpty").gameObject.activeSelf);
            });
        }
    }
}
