using System;
using System.IO;
using System.Linq;
using GameServer;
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
        public void TwoGuestsSeeACommentFollowEachOtherHelpWithAnOrderAndAGiftSentByOneIsAcceptedByTheOther()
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
                Game.Click("GiftBoxUI/BtnClose");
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
    }
}
