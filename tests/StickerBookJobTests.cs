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
                // Last week, now over, the guest cleared two board quests.
                var user = server.Users.All.Single();
                SeveralRankRules.Of(user).WeekId--;
                SeveralRankRules.Count(user, SeveralRankType.BoardQuest, 2);

                Game.Click("userState/BtnProfile");
                Game.Click("ProfileUI/BtnSticker");
                Game.RunUntilFound("StickerBookUI/NewStickerContainer/DragSticker");
                Assert.Equal("Rank.BoardQuest2", Game.Label("StickerBookUI/NewStickerContainer/NewStickerName"));
                Assert.Equal("1", Game.Label("StickerBookUI/NewStickerContainer/NewStickerRank"));
                Game.Click("StickerBookUI/NewStickerContainer/DragSticker");
                Game.Click("StickerBookUI/Book/0/Slot0");
                Assert.NotNull(Game.Find("StickerBookUI/Book/0/Slot0/Sticker"));
                Assert.Null(Game.Find("StickerBookUI/NewStickerContainer"));
                Assert.Equal("1", Game.Label("StickerBookUI/LabelStickerCount"));
                var sticker = SeveralRankRules.Of(user).Results.Single();
                Assert.True(sticker.Received);
                Assert.Equal(1, user.Info.StickerCount);
                Game.Click("StickerBookUI/BtnClose");

                // This week the guest has cleared three board quests.
                user.BoardQuestClearCount += 3;
                FarmJobTests.Tap(Game.RunUntilFound("Farm/17000002"));
                Assert.Equal("3", Game.Label("SeveralRankUI/LabelMyScore"));
                Assert.Null(Game.Find("SeveralRankUI/LabelNoList"));
            });
        }

        [Fact]
        public void AnEndedWeekGivesItsFirstThreeOfEachKindAStickerThatTheOwnersBookAloneReceives()
        {
            StandIn.Reset();
            var server = new Server(0, Game.Data());
            server.Master.Load();
            var runner = new ActionRunner(server);
            var sessions = new[] { "a", "b", "c", "d", "e" }.Select(uid =>
            {
                var session = server.Users.Login(SocialInfo.Create(SocialType.GUEST, uid));
                server.Users.Add(session, session.User = LoginRules.NewUser(session));
                return session;
            }).ToArray();
            var users = sessions.Select(s => s.User).ToArray();
            System.Func<Session, RequestType, string, string, ResponseBase> send = (session, type, key, value) =>
                runner.Run(session, new BatchedRequest { RequestType = type, Paramaters = new Dictionary<string, string> { { key, value } } });

            // Last week: board quests 5, 3, 1, 4 and none; only b helped.
            var cleared = new[] { 5, 3, 1, 4, 0 };
            for (int i = 0; i < users.Length; i++)
            {
                SeveralRankRules.Count(users[i], SeveralRankType.BoardQuest, cleared[i]);
                SeveralRankRules.Of(users[i]).WeekId--;
            }
            SeveralRankRules.Count(users[1], SeveralRankType.Help, 1);

            // A friend sees a's sticker, which stays new until a's own book is handed it.
            var seen = (ResponseSeveralRankResult)send(sessions[1], RequestType.Event_FetchSeveralRankResult, "userId", users[0].UserId);
            Assert.Equal(new[] { "BoardQuest 1 False" }, seen.List.Select(r => r.RankType + " " + r.Rank + " " + r.Received));
            Assert.True(SeveralRankRules.HasNewSticker(server.Users, users[0]));
            var own = (ResponseSeveralRankResult)send(sessions[0], RequestType.Event_FetchSeveralRankResult, "userId", users[0].UserId);
            Assert.False(own.List.Single().Received);
            Assert.False(SeveralRankRules.HasNewSticker(server.Users, users[0]));
            Assert.Equal(1, users[0].Info.StickerCount);
            // The first three of each kind, with a score, get one.
            Assert.Equal(new[] { "BoardQuest 3", "Help 1" }, SeveralRankRules.Of(users[1]).Results.Select(r => r.RankType + " " + r.Rank));
            Assert.Equal(2, SeveralRankRules.Of(users[3]).Results.Single().Rank);
            Assert.Empty(SeveralRankRules.Of(users[2]).Results.Concat(SeveralRankRules.Of(users[4]).Results));
            Assert.Equal(ResultType.NotExistsUser, send(sessions[0], RequestType.Event_FetchSeveralRankResult, "userId", "nobody").Result);

            // This week starts from nothing: only what is counted since ranks.
            SeveralRankRules.Count(users[2], SeveralRankType.Help, 2);
            var help = (ResponseSeveralRank)send(sessions[0], RequestType.Event_FetchSeveralRank, "rankType", "1");
            Assert.Equal(new[] { users[2].UserId + " 2 1" }, help.UserInfo.Select(u => u.userInfo.UserId + " " + u.EPTotal + " " + u.Rank));
            Assert.Equal(new[] { 0, -1 }, new[] { help.MyScore, help.MyRank });
            Assert.Equal(RankShowType.NoScore, help.RankShowType);
            Assert.Equal(ResultType.Invalid, send(sessions[0], RequestType.Event_FetchSeveralRank, "rankType", "9").Result);
        }
    }
}
