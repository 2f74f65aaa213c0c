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
        static void StartPhone(Server server, string phone)
        {
            // What the last phone had asked of the server is answered first.
            Game.Run(2f);
            Game.Reset();
            StandIn.DataPath = phone;
            // Server and game share one process: the server's master data is read where the phone keeps it.
            server.Master.Load();
            Game.Boot(server.Url);
        }

        static string NewPhone()
        {
            return Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid().ToString("N"));
        }

        static void WaitForFarm()
        {
            var level = Game.RunUntilFound("UI Root/FarmUI/userState/labelLevel").GetComponent<UILabel>();
            for (int i = 0; i < 600 && string.IsNullOrEmpty(level.text); i++) Game.Run(0.1f);
            var push = Game.RunUntilFound("BtnOk", 5f, false);
            if (push != null) Game.Click(push);
        }

        [Fact]
        public void TwoGuestsSeeACommentFollowEachOtherAndAGiftSentByOneIsAcceptedByTheOther()
        {
            Game.Start(server =>
            {
                // B writes a comment on its profile.
                string phoneB = StandIn.DataPath;
                Game.LoginAsNewGuest();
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
                int wheat = a.GetItemCount(Wheat);
                Game.Click("UI Root/FarmUI/WorldBtn");
                Game.Click("tabGrid/Recommend");
                Assert.Equal("hello from B", Game.Label("Recommend/scrollView/item index:0/Right/labelText"));
                Game.Click("Recommend/scrollView/item index:0/Right/btn");
                Game.Click("friendState/BtnFollowUnfollow");
                Game.Click("ConfirmUI2/btnOk");
                Game.Run(2f);
                Assert.Equal("Btn.Unfollow", Game.Label("friendState/LabelFollowUnfollow"));
                Assert.Equal(new[] { b.UserId }, server.Users.Follows(a.UserId));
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
                Game.Click("UI Root/FarmUI/WorldBtn");
                Game.Click("tabGrid/Follower");
                Game.Click("Follower/scrollView/item index:0/Left/btn");
                Game.Click("friendState/BtnFollowUnfollow");
                Game.Click("ConfirmUI2/btnOk");
                Game.Run(2f);
                Assert.Equal(new[] { a.UserId }, server.Users.Follows(b.UserId));
            });
        }
    }
}
