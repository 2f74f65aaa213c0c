using System;
using System.IO;
using System.Linq;
using GameServer;
using Melvator.Farm;
using Melvator.Schema;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Area G's jobs, run from the player's first scene by two guests on one server stand-in.
    [Collection("Engine")]
    public class FriendJobTests
    {
        const string Wheat = "20100001";

        /// <summary>The game started again on the phone of that data folder, against the same server, up to its farm.</summary>
        internal static void StartPhone(Server server, string phone)
        {
            // What the last phone had asked of the server is answered first.
            Game.Run(2f);
            Game.Reset();
            StandIn.DataPath = phone;
            // Server and game share one process: the server's master data is read where the phone keeps it.
            server.Master.Load();
            Game.Boot(server.Url);
        }

        internal static string NewPhone()
        {
            return Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid().ToString("N"));
        }

        internal static void WaitForFarm()
        {
            var level = Game.RunUntilFound("UI Root/FarmUI/userState/labelLevel").GetComponent<UILabel>();
            for (int i = 0; i < 600 && string.IsNullOrEmpty(level.text); i++) Game.Run(0.1f);
            var push = Game.RunUntilFound("BtnOk", 5f, false);
            if (push != null) Game.Click(push);
        }

        static void OpenOrders()
        {
            var place = Game.Find("Farm/NpcQuestManager");
            UICamera.Notify(place, "OnPress", true);
            Game.Click(place);
        }

        [Fact]
        public void TwoGuestsSeeACommentFollowEachOtherHelpWithAnOrderAndAGiftSentByOneIsAcceptedByTheOtherWhoOpensTheSendersCard()
        {
            Game.Start(server =>
            {
                // B asks help with a box of its NPC order, and writes a comment on its profile.
                string phoneB = StandIn.DataPath;
                Game.LoginAsNewGuest();
                OpenOrders();
                Game.Click("Slot[0]/ContainerLocked/BtnRepair");
                Game.Click("ConfirmUI/btnOk");
                Game.Click("Slot[0]/ContainerBox/Box[0]");
                Game.Click("BtnHelpEnabled");
                Game.Run(1f);
                Game.Click("UI Root/UIManager/NpcQuestUI/BtnClose");
                Game.Click("userState/BtnProfile");
                Game.Click("ProfileUI/inputComment");
                StandIn.TypeOnKeyboard("hello from B");
                Game.Run(1f);
                UserSchema b = server.Users.All.Single();
                Assert.Equal("hello from B", b.Info.Comment);

                // A finds B among the recommended users with its comment, visits, follows and sends a wheat.
                StartPhone(server, NewPhone());
                Game.LoginAsNewGuest();
                UserSchema a = server.Users.All.Single(u => u != b);
                Game.Click("UI Root/FarmUI/WorldBtn");
                Game.Click("tabGrid/Recommend");
                Assert.Equal("hello from B", Game.Label("Recommend/scrollView/item index:0/Right/labelText"));
                Game.Click("Recommend/scrollView/item index:0/Right/btn");
                Game.Click("friendState/BtnFollowUnfollow");
                Game.Click("ConfirmUI2/btnOk");
                Game.Run(2f);
                Assert.Equal("Btn.Unfollow", Game.Label("friendState/LabelFollowUnfollow"));
                Assert.Equal(new[] { b.UserId }, server.Users.Follows(a.UserId));
                // A fills B's box (the order is drawn at random: A buys what it lacks, or confirms using its last).
                Game.Click("friendState/BtnHelpNpcQuest");
                Assert.DoesNotContain(StandIn.AllObjects, g => g.activeInHierarchy && g.name == "HelpReceiveObj");
                Game.Click("Slot[0]/ContainerBox/Box[0]");
                Game.Click("PopupHelp/BtnPartlyComplete");
                var prompt = Game.RunUntilFound("BuyResourceUI/btnOk", 1f, false) ?? Game.RunUntilFound("ConfirmUI/btnOk", 1f, false);
                if (prompt != null) Game.Click(prompt);
                Game.Run(2f);
                Assert.True(b.NpcQuest[0].Box[0].Completed);
                Assert.NotNull(Game.Find("Slot[0]/ContainerBox/Box[0]/ProfileObj"));
                Assert.Null(Game.Find("friendState/BtnHelpNpcQuest"));
                Game.Click("UI Root/UIManager/NpcQuestUI/BtnClose");
                int wheat = a.GetItemCount(Wheat);
                Game.Click("friendState/BtnGift");
                Game.Click("GiftSendUI/02000001");
                Game.Click("GiftSendUI/list/scrollView/item index:0/btn");
                Game.Click("GiftSendUI/BtnSend");
                Game.Run(2f);
                Assert.Equal("Alert.SendGiftSuccess", Game.Label("AlertUI/labelText"));
                Assert.Equal(wheat - 1, a.GetItemCount(Wheat));

                // B comes back: the gift waits in its gift box, and A among its followers.
                StartPhone(server, phoneB);
                WaitForFarm();
                int wheatB = b.GetItemCount(Wheat);
                Game.Click("UI Root/FarmUI/menu");
                Game.Click("SubMenu/BtnGift");
                Game.Click("GiftBoxUI/scrollList/scrollView/item index:0/BtnContainer/BtnGet");
                Game.Run(2f);
                Assert.Equal(wheatB + 1, b.GetItemCount(Wheat));
                Assert.True(server.Users.Gifts(b.UserId).Single().Value.IsReceived);
                // The gift's row opens its sender's card: its sticker book, a close, and a visit to its farm.
                Game.Click("GiftBoxUI/scrollList/scrollView/item index:0");
                Game.Click("PlayerInfoUI/BtnStickerBook");
                Assert.Equal(L.Format("Title.StickerBook", a.Info.Name), Game.Label("StickerBookUI/LabelTitle"));
                Game.Click("StickerBookUI/BtnClose");
                Game.Click("PlayerInfoUI/BtnClose");
                Assert.Null(Game.Find("PlayerInfoUI"));
                Game.Click("GiftBoxUI/scrollList/scrollView/item index:0");
                Game.Click("PlayerInfoUI/BtnVisit");
                Game.RunUntilFound("friendState/BtnGift");
                Assert.Equal(a.UserId, User.Instance.CurrentFarmUser.UserId);
                Game.Click("UI Root/FarmUI/friendContainer/HomeButton");
                Game.Run(2f);
                OpenOrders();
                Game.Click("Slot[0]/ContainerBox/Box[0]");
                Game.Run(1f);
                Assert.True(b.NpcQuest[0].Box[0].IsHelpReceived);
                Game.Click("UI Root/UIManager/NpcQuestUI/BtnClose");
                Game.Click("UI Root/FarmUI/WorldBtn");
                Game.Click("tabGrid/Follower");
                Game.Click("Follower/scrollView/item index:0/Left/btn");
                Game.Click("friendState/BtnFollowUnfollow");
                Game.Click("ConfirmUI2/btnOk");
                Game.Run(2f);
                Assert.Equal(new[] { a.UserId }, server.Users.Follows(b.UserId));
            });
        }

        [Fact]
        public void AGuestRecommendedAnotherStillFindsItAtItsSecondStartFollowsItFoundByItsCodeSendsItAGiftOfThreeAndIsToldOfAFollowBack()
        {
            var data = Game.DataCopy();
            var settings = Path.Combine(data, "tables", "SettingData.qlt");
            File.WriteAllText(settings, File.ReadAllText(settings).Replace("\"PollingInterval\", \"Value\": \"45\"", "\"PollingInterval\", \"Value\": \"2\""));
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                UserSchema b = server.Users.All.Single();
                string phoneA = NewPhone();
                StartPhone(server, phoneA);
                Game.LoginAsNewGuest();
                UserSchema a = server.Users.All.Single(u => u != b);
                Game.Click("UI Root/FarmUI/WorldBtn");
                Game.Click("tabGrid/Recommend");
                Game.RunUntilFound("Recommend/scrollView/item index:0/Right/btn");

                // The phone keeps whom it was recommended: at its next start B is listed again, there being no one else.
                StartPhone(server, phoneA);
                WaitForFarm();
                Game.Click("UI Root/FarmUI/WorldBtn");
                Game.Click("tabGrid/Recommend");
                Assert.Equal("1", Game.Label("Recommend/scrollView/item index:0/Right/labelLevel"));
                Game.Click("tabGrid/Search");
                Game.RunUntilFound("FriendsUI/labelSearch").GetComponent<UIInput>().value = b.UserId;
                Game.Click("Search/BtnSearch");
                Game.Run(1f);
                Game.Click("Search/scrollView/item index:0/Left/btn");
                Game.Click("friendState/BtnFollowUnfollow");
                Game.Click("ConfirmUI2/btnOk");
                Game.Run(2f);
                Assert.Equal(new[] { b.UserId }, server.Users.Follows(a.UserId));
                // The gift's count goes up a step for each press of its plus button.
                int wheat = a.GetItemCount(Wheat);
                Game.Click("friendState/BtnGift");
                Game.Click("GiftSendUI/02000001");
                Game.Click("GiftSendUI/list/scrollView/item index:0/btn");
                var plus = Game.Find("GiftSendUI/BtnPlus");
                for (int i = 0; i < 2; i++)
                {
                    UICamera.Notify(plus, "OnPress", true);
                    Game.Run(0.1f);
                    UICamera.Notify(plus, "OnPress", false);
                }
                Assert.Equal("x3", Game.Label("GiftSendUI/LabelCountSelected"));
                Game.Click("GiftSendUI/BtnSend");
                Game.Run(2f);
                Assert.Equal(wheat - 3, a.GetItemCount(Wheat));
                Assert.Equal(3, server.Users.Gifts(b.UserId).Values.Single().GiftData.Count);
                Game.Click("AlertUI/btnOk");

                // B, on its own phone meanwhile, follows A: polling tells A of its new follower.
                Game.Click("UI Root/FarmUI/friendContainer/HomeButton");
                server.Users.Follows(b.UserId).Add(a.UserId);
                var count = Game.RunUntilFound("UI Root/FarmUI/LabelNewFriend").GetComponent<UILabel>();
                for (int i = 0; i < 100 && count.text != "1"; i++) Game.Run(0.1f);
                Assert.Equal("1", count.text);
            }, data);
        }

        [Fact]
        public void APictureFromTheGalleryIsUploadedToTheProfileAsAPng()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                var user = server.Users.All.Single();
                Game.Click("userState/BtnProfile");
                // What the guest has earned leaves out its starting money.
                Assert.Equal("0", Game.Label("ProfileUI/labelTotalGameMoneys"));
                Game.Click("ProfileUI/BtnPicture");
                // The storage permission's notice, then the gallery hands back its picture.
                Game.Click("CommonUI/btnOK");
                Game.RunUntilFound("ProfileUI/ProfileObject/UITexture", 10f);
                Assert.True(user.Info.IsProfileCustomized);
                var picture = server.Users.Pictures[user.UserId];
                Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, picture.Take(4));
                var size = new Texture2D(2, 2);
                Assert.True(size.LoadImage(picture));
                Assert.Equal(110, size.width);
            });
        }
        [Fact]
        public void AFriendsWiltedFruitTreeIsHelpedOnAVisitAndTheHelpCountedForTheHelperAndTheRevivedTreeWiltsWithItsMenu()
        {
            Game.Start(server =>
            {
                // A's fruit tree wilts after its second harvest; A asks its friends' help with it.
                string phoneA = StandIn.DataPath;
                Game.LoginAsNewGuest();
                FarmJobTests.CloseWindows();
                Game.Click("UI Root/FarmUI/homeContainer/BtnShop");
                Game.Click("UI Root/FarmUI/bottom/shop/tabs[2]");
                FarmJobTests.Drag(Game.RunUntilFound("UI Root/FarmUI/bottom/shop/list/scrollView/item index:0"), Camera.main.WorldToScreenPoint(new Vector3(30, 0, 38)));
                // Each harvest makes the tree anew, a model of its level.
                for (int i = 0; i < 2; i++)
                {
                    Game.Run(3f);
                    FarmJobTests.Tap(FarmJobTests.FarmObjects("05000001").Single());
                    FarmJobTests.Drag(FarmJobTests.MenuItem("6101"), FarmJobTests.FarmObjects("05000001").Single());
                }
                var tree = FarmJobTests.FarmObjects("05000001").Single();
                FarmJobTests.Tap(tree);
                FarmJobTests.Drag(FarmJobTests.MenuItem("20900000"), tree);
                UserSchema a = server.Users.All.Single();
                var model = a.Facility.Values.Single(f => f.DataId == "05000001");
                Assert.Equal(2, model.Level);

                // B visits A from its recommendations and taps the wilted tree.
                StartPhone(server, NewPhone());
                Game.LoginAsNewGuest();
                UserSchema b = server.Users.All.Single(u => u != a);
                Game.Click("UI Root/FarmUI/WorldBtn");
                Game.Click("tabGrid/Recommend");
                Game.Click("Recommend/scrollView/item index:0/Right/btn");
                FarmJobTests.Tap(Game.RunUntilFound("Farm/05000001"));
                Game.Run(2f);
                Assert.Equal(1, model.HelpReceived);
                Assert.Equal(b.UserId, model.HelperUid);
                Assert.Equal(b.UserId, server.Users.HelpRequests(a.UserId).Single().UserId);
                Assert.Equal(1, SeveralRankRules.Of(b).Scores[(int)Melvator.Types.SeveralRankType.Help]);

                // A comes back and takes the help in from its helper's indicator: the tree is revived, and wilts again at
                // its harvest. Its request is done with: the server's next answer brings no helper back, and the menu offers the axe and the help request.
                StartPhone(server, phoneA);
                WaitForFarm();
                Game.Click(Game.RunUntilFound("UI Root/HelpRequestIndicator(Clone)"));
                Game.Run(2f);
                FarmJobTests.Tap(FarmJobTests.FarmObjects("05000001").Single());
                FarmJobTests.Drag(FarmJobTests.MenuItem("6101"), FarmJobTests.FarmObjects("05000001").Single());
                Assert.Empty(server.Users.HelpRequests(a.UserId));
                StartPhone(server, phoneA);
                WaitForFarm();
                Assert.Null(Game.Find("UI Root/HelpRequestIndicator(Clone)"));
                FarmJobTests.Tap(FarmJobTests.FarmObjects("05000001").Single());
                Assert.NotNull(FarmJobTests.MenuItem("20900000"));
            }, FarmJobTests.QuickData());
        }
    }
}
