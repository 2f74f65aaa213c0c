using System.Collections.Generic;
using System.Linq;
using GameServer;
using Melvator;
using Melvator.Network;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Types;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The sticker book and the trophy hall it rests on, from the profile and the trophy building on the new farm
    // against the server stand-in: last week's ranking leaves a new sticker that is placed in the book,
    // and the hall ranks this week's scores. Then the rules of the ranking and its stickers, as the server's runner answers them.
    [Collection("Engine")]
    public class StickerBookJobTests
    {
        const string Windows = "UI Root/UIManager/";

        [Fact]
        public void LastWeeksRankingStickerIsPlacedInTheBookAndTheTrophyHallRanksThisWeek()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                foreach (var board in new[] { "CoworkInfoUI", "HarvestInfoUI" })
                    if (Game.RunUntilFound(Windows + board + "/BtnClose", 3f, false) != null)
                        Game.Click(Windows + board + "/BtnClose");
                // Last week, now over, the guest cleared two board quests and sold a listing of its roadside shop.
                var user = server.Users.All.Single();
                SeveralRankRules.Of(user).WeekId--;
                SeveralRankRules.Count(user, SeveralRankType.BoardQuest, 2);
                SeveralRankRules.Count(user, SeveralRankType.UserShopSell, 1);

                Game.Click("userState/BtnProfile");
                Game.Click("ProfileUI/BtnSticker");
                Game.RunUntilFound("StickerBookUI/NewStickerContainer/DragSticker");
                Assert.Equal("Rank.BoardQuest2", Game.Label("StickerBookUI/NewStickerContainer/NewStickerName"));
                Assert.Equal("1", Game.Label("StickerBookUI/NewStickerContainer/NewStickerRank"));
                // The first is placed by a tap on it and one on a blank slot, the second dragged onto a blank slot.
                Game.Click("StickerBookUI/NewStickerContainer/DragSticker");
                Game.Click("StickerBookUI/Book/0/Slot0");
                Assert.NotNull(Game.Find("StickerBookUI/Book/0/Slot0/Sticker"));
                Assert.Equal("Rank.UserShopSell2", Game.Label("StickerBookUI/NewStickerContainer/NewStickerName"));
                FarmJobTests.Drag(Game.Find("StickerBookUI/NewStickerContainer/DragSticker"), Game.Find("StickerBookUI/Book/0/Slot1"));
                Assert.Equal("1", Game.Label("StickerBookUI/Book/0/Slot1/LabelRank"));
                Assert.Null(Game.Find("StickerBookUI/NewStickerContainer"));
                Assert.Equal("2", Game.Label("StickerBookUI/LabelStickerCount"));
                Assert.True(Melvator.Farm.User.Instance.SeveralRankResultInfoList.All(r => r.Received));
                Assert.True(SeveralRankRules.Of(user).Results.All(r => r.Received));
                Assert.Equal(2, user.Info.StickerCount);
                Game.Click("StickerBookUI/BtnClose");
                Assert.Null(Game.Find("TrophyIndicator(Clone)/Icon"));

                // This week the guest has cleared three board quests.
                user.BoardQuestClearCount += 3;
                FarmJobTests.Tap(Game.RunUntilFound("Farm/17000002"));
                Assert.Equal("3", Game.Label("SeveralRankUI/LabelMyScore"));
                Assert.Null(Game.Find("SeveralRankUI/LabelNoList"));
            });
        }

    }
}
