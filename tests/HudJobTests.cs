using System.IO;
using Melvator.Farm;
using Melvator.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The farm screen's HUD, run from the player's start against the server stand-in: its buttons and the windows they open.
    [Collection("Engine")]
    public class HudJobTests
    {
        /// <summary>
        /// Prefix under which opened windows are found; joined with a window name, it lets
        /// Game.Find match the full path before falling back to a suffix.
        /// </summary>
        const string Windows = "UI Root/UIManager/";

        [Fact]
        public void TheHudFollowsTheMoneyAndExpAQuestGivesAndItsLevelUpOpensTheLevelUpWindowWithTheLevelsBonus()
        {
            // A throwaway copy of the data folder is changed, so the checkout's tables stay as
            // they are for the other tests.
            var data = Game.DataCopy();
            var levels = Path.Combine(data, "tables", "PlayerData.qlt");
            var table = JObject.Parse(File.ReadAllText(levels));
            // Level 1 now needs a single point of exp, so the HUD starts at "0/1" and one quest
            // reward is enough to reach level 2.
            table["1"]["Exp"] = 1;
            File.WriteAllText(levels, table.ToString());
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                // Closes the windows the login left open, so the quest and level-up windows below
                // are the only ones found.
                UIManager.Instance.CloseAll();
                Assert.Equal("0/1", Game.Label("UI Root/FarmUI/userState/labelExp"));
                Game.Click("Quest Main2");
                Game.Click(Windows + "QuestUI/btnOk");

                Assert.Equal("2", Game.Label(Windows + "LevelUpUI/labelCurrLevel"));
                Assert.Equal("1", Game.Label(Windows + "LevelUpUI/labelPrevLevel"));
                // The level-up window's first bonus slot shows "+" and the count of the first
                // bonus item from level 2's row in the same changed table.
                Assert.Equal("+" + table["2"]["BonusItems"][0]["Count"], Game.Label(Windows + "LevelUpUI/grid/slotPrefab(Clone)/labelCount"));
                // The server's copy of the player is looked up by the client's UserId, so the
                // checks below compare what the server stored with what the HUD shows.
                var stored = server.Users.FindUser(User.Instance.UserId);
                Assert.Equal(2, (int)stored.Info.Level);
                Assert.True((int)stored.Info.GameMoney > 500);
                // The money and exp fly to the HUD, which shows them as they land.
                Game.Run(1.5f);
                Assert.Equal("2", Game.Label("UI Root/FarmUI/userState/labelLevel"));
                // After the level-up, the bar restarts at 0 against level 2's requirement, read
                // from the same table rather than a fixed number.
                Assert.Equal("0/" + table["2"]["Exp"], Game.Label("UI Root/FarmUI/userState/labelExp"));
                Assert.Equal(((int)stored.Info.GameMoney).ToString(), Game.Label("UI Root/FarmUI/userState/labelGameMoney"));

                Game.Click(Windows + "LevelUpUI/labelBtn");
                // Gives the level-up window time to finish closing; Find ignores inactive objects,
                // so a hidden window counts as gone.
                Game.Run(2f);
                Assert.Null(Game.Find(Windows + "LevelUpUI"));
            }, data);
        }

        [Fact]
        public void FormattedTextsShowTheBarnsCountAndCapacityAndTheMarketsCountdown()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                UIManager.Instance.CloseAll();
                // The barn is the warehouse entry under Define.StorageId in the server's stored
                // user; its total is compared with the HUD gauge's count over 50.
                var barn = server.Users.FindUser(User.Instance.UserId).Warehouse[Melvator.Define.StorageId];
                Assert.Equal(barn.GetTotalCount() + "/50", Game.Label("UI Root/FarmUI/storageGauge/labelCountWare"));
                // The market's farm object is reached by its path under Farm and tapped with the
                // farm tests' helper.
                FarmJobTests.Tap(Game.RunUntilFound("Farm/17000006"));
                // The countdown always has hours and may add minutes, as in "Refreshes in 3h" or
                // "Refreshes in 3h 20m".
                Assert.Matches(@"^Refreshes in \d+h( \d+m)?$", Game.Label(Windows + "MarketUI/LabelTimer"));
            });
        }

        [Fact]
        public void EachHudButtonOpensItsWindow()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                // Each row pairs a button path under UI Root/FarmUI with the window it must open;
                // BtnFriends and WorldBtn both lead to FriendsUI.
                var buttons = new[,]
                {
                    { "menu/SubMenu/BtnSettings", "OptionUI" }, { "menu/SubMenu/BtnFriends", "FriendsUI" }, { "menu/SubMenu/BtnBoard", "BoardUI" },
                    { "menu/SubMenu/BtnGift", "GiftBoxUI" }, { "menu/SubMenu/BtnCheat", "CheatUI" }, { "menu/SubMenu/BtnScreenShot", "ScreenshotUI" },
                    { "WorldBtn", "FriendsUI" }, { "userState/GoldContainer/BtnAdd", "GameMoneyShopUI" }, { "userState/CashAddBtn", "CashShopEventUI" },
                    { "userState/BtnProfile", "ProfileUI" }, { "LoginRewardUIBtn", "LoginMonthlyRewardUI" },
                };
                // A new farm has no cash discount; the menu's buttons show only while it is open.
                Assert.Null(Game.Find("UI Root/FarmUI/cashDiscountIcon"));
                Assert.Null(Game.Find("UI Root/FarmUI/menu/SubMenu"));
                for (int i = 0; i < buttons.GetLength(0); i++)
                {
                    // Every window is closed, and a frame is run, before each button, so a window
                    // left from the previous row cannot satisfy this row's check.
                    UIManager.Instance.CloseAll();
                    Game.Run(0.2f);
                    // Find skips inactive objects, so sub-menu buttons are reachable only while
                    // the menu is open; the menu is clicked only when its sub-menu is not already
                    // showing.
                    if (buttons[i, 0].StartsWith("menu/") && Game.Find("UI Root/FarmUI/menu/SubMenu") == null) Game.Click("UI Root/FarmUI/menu");
                    Game.Click("UI Root/FarmUI/" + buttons[i, 0]);
                    // The non-required search waits up to 5 seconds and returns null, so a failure
                    // names the button and the missing window.
                    Assert.True(Game.RunUntilFound(Windows + buttons[i, 1], 5f, false) != null, buttons[i, 0] + " opens no " + buttons[i, 1]);
                }

                // The shop button slides the bottom bar's shop up, and again down.
                UIManager.Instance.CloseAll();
                Game.Click("UI Root/FarmUI/homeContainer/BtnShop");
                Assert.NotNull(Game.Find("UI Root/FarmUI/bottom/shop/list"));
                Game.Click("UI Root/FarmUI/bottom/btnShop");
                // The bar's own IsActive flag is read, because the slide-down is checked on the
                // component rather than by finding an object.
                Assert.False(Melvator.UI.Screen.FarmUI.Instance.bottom.IsActive);
            });
        }

        [Fact]
        public void WindowsStackTheBackButtonClosesTheTopOneFirstAndAReusableWindowReopensFromTheCache()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                UIManager.Instance.CloseAll();
                Game.Run(0.2f);
                Game.Click("UI Root/FarmUI/menu");
                // Settings is opened first and friends second, so friends sits on top of the
                // stack.
                Game.Click("UI Root/FarmUI/menu/SubMenu/BtnSettings");
                Game.Click("UI Root/FarmUI/WorldBtn");
                // The friends window is kept by reference, so the reopening at the end can be
                // compared with this same object.
                var friends = Game.RunUntilFound(Windows + "FriendsUI");
                // Both windows get time to finish opening before the count of open windows is
                // taken.
                Game.Run(2f);
                Assert.NotNull(Game.Find(Windows + "OptionUI"));
                Assert.Equal(2, UIManager.Instance.GetOpenUICount());

                // Escape closes only the top window, which is friends, and leaves settings open;
                // the second press then empties the stack.
                Back();
                Assert.Null(Game.Find(Windows + "FriendsUI"));
                Assert.NotNull(Game.Find(Windows + "OptionUI"));
                Back();
                Assert.Null(Game.Find(Windows + "OptionUI"));
                Assert.Equal(0, UIManager.Instance.GetOpenUICount());

                // The closed friends window was kept, hidden: the world button shows that same window again.
                Assert.True(friends != null);
                Game.Click("UI Root/FarmUI/WorldBtn");
                Assert.Same(friends, Game.RunUntilFound(Windows + "FriendsUI"));
            });
        }

        [Fact]
        public void TheRoadsideShopsConfirmKeepsTheListingAtNoAndTakesItDownAtYes()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                UIManager.Instance.CloseAll();
                Game.Run(0.2f);
                const string Shop = Windows + "RoadSideShopUI";
                var stand = Game.RunUntilFound("Farm/RoadsideShop");
                // The press down, a short hold and the release are sent around the click, as a
                // finger's touch on the stand would send them.
                UICamera.Notify(stand, "OnPress", true);
                Game.Run(0.3f);
                UICamera.Notify(stand, "OnPress", false);
                Game.Click(stand);
                Game.Run(0.5f);
                // The first slot is opened, the select window's first item is picked and entered,
                // so the slot holds a listing before the confirm checks.
                Game.Click(Slot(Shop));
                Game.Click(Windows + "RoadSideShopSelectUI/List/scrollView/item index:0");
                Game.Click(Windows + "RoadSideShopSelectUI/BtnEntry");
                Game.Run(1f);
                var user = server.Users.FindUser(User.Instance.UserId);

                // Tapping a filled slot brings up the confirm window; cancelling must close it and
                // leave the server's first slot filled.
                Game.Click(Slot(Shop));
                Game.Click(Windows + "ConfirmUI/btnCancel");
                Game.Run(1f);
                Assert.Null(Game.Find(Windows + "ConfirmUI"));
                Assert.False(server.Users.Shop(user.UserId)[0].IsEmpty);

                // Confirming takes the listing down on the server, and the client's slot then
                // shows its ContainerEmpty child.
                Game.Click(Slot(Shop));
                Game.Click(Windows + "ConfirmUI/btnOk");
                Game.Run(1f);
                Assert.Null(Game.Find(Windows + "ConfirmUI"));
                Assert.True(server.Users.Shop(user.UserId)[0].IsEmpty);
                Assert.True(Slot(Shop).transform.Find("ContainerEmpty").gameObject.activeSelf);
            });
        }

        /// <summary>
        /// Returns the first RoadSideShopSlot under the window's Grid; the array index throws if
        /// the grid holds no slot. The slot is looked up again on every call.
        /// </summary>
        static GameObject Slot(string shop) { return Game.RunUntilFound(shop + "/Grid").GetComponentsInChildren<Melvator.UI.Slot.RoadSideShopSlot>()[0].gameObject; }

        static void Back()
        {
            StandIn.PressKey(KeyCode.Escape);
            Game.Run(1f);
        }
    }
}
