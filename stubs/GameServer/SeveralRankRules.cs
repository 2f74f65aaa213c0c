// Stand-in for the game server: the weekly rankings of the trophy hall and the stickers they leave.
// Each user's week counts, per SeveralRankType, the board quests it cleared (its stored
// BoardQuestClearCount), the help it gave, the happy seconds it got by touches, the roadside shop
// listings it sold and the adventures it completed; the other rules report those as they happen.
// A week is a week id (days since 1970-01-01 over seven). When a user's week is over, the users of
// that week are ranked by each kind's score and the first StickerRanks of each get a sticker
// (SeveralRankResultInfo), new until its owner's book has been handed it.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Melvator.GameAction.Event;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;

namespace GameServer
{
    public static class SeveralRankRules
    {
        const int RankingSize = 50;
        const int StickerRanks = 3;
        static readonly int Kinds = System.Enum.GetValues(typeof(SeveralRankType)).Length;

        /// <summary>A user's week: its id, each kind's score, the clears counted so far and the stickers won.</summary>
        public class Week
        {
            public int WeekId;
            public int[] Scores;
            public int BoardQuestCleared;
            public List<SeveralRankResultInfo> Results = new List<SeveralRankResultInfo>();
        }

        static readonly ConditionalWeakTable<UserSchema, Week> weeks = new ConditionalWeakTable<UserSchema, Week>();

        public static void Register(Dictionary<RequestType, Rule> rules)
        {
            rules[RequestType.Event_FetchSeveralRank] = FetchRank;
            rules[RequestType.Event_FetchSeveralRankResult] = FetchResult;
        }

        public static int CurrentWeekId()
        {
            return Timer.GetDayCount(Timer.GetTimestamp()) / 7;
        }

        /// <summary>The user's week record, begun in this week on first sight.</summary>
        public static Week Of(UserSchema user)
        {
            return weeks.GetValue(user, u => new Week { WeekId = CurrentWeekId(), Scores = new int[Kinds], BoardQuestCleared = u.BoardQuestClearCount });
        }

        /// <summary>Adds to the user's score of that kind in its week.</summary>
        public static void Count(UserSchema user, SeveralRankType type, int count)
        {
            Of(user).Scores[(int)type] += count;
        }

        /// <summary>Counts the board quests cleared since last seen, then closes the weeks that are over.</summary>
        public static void Update(UserStore users)
        {
            int current = CurrentWeekId();
            foreach (var user in users.All)
            {
                var week = Of(user);
                week.Scores[(int)SeveralRankType.BoardQuest] += user.BoardQuestClearCount - week.BoardQuestCleared;
                week.BoardQuestCleared = user.BoardQuestClearCount;
            }
            foreach (var past in users.All.Where(u => Of(u).WeekId != current).GroupBy(u => Of(u).WeekId).ToList())
            {
                for (int kind = 0; kind < Kinds; kind++)
                {
                    int rank = 0;
                    foreach (var user in Ranked(past, (SeveralRankType)kind).Take(StickerRanks))
                        Of(user).Results.Add(new SeveralRankResultInfo { WeekId = past.Key, RankType = (SeveralRankType)kind, Rank = ++rank });
                }
                foreach (var user in past)
                {
                    Of(user).WeekId = current;
                    Of(user).Scores = new int[Kinds];
                    user.Info.StickerCount = Of(user).Results.Count(r => r.Received);
                }
            }
        }

        /// <summary>Whether the user has won a sticker its book has not been handed yet.</summary>
        public static bool HasNewSticker(UserStore users, UserSchema user)
        {
            Update(users);
            return Of(user).Results.Any(r => !r.Received);
        }

        /// <summary>The users of a week with a score of that kind, best first.</summary>
        static List<UserSchema> Ranked(IEnumerable<UserSchema> users, SeveralRankType type)
        {
            return users.Where(u => Of(u).Scores[(int)type] > 0).OrderByDescending(u => Of(u).Scores[(int)type]).ToList();
        }

        /// <summary>This week's ranking of one kind among the stored users, with the user's own score and rank.</summary>
        static ResponseBase FetchRank(Call call)
        {
            var type = ((FetchSeveralRankAction)call.Action).RankType;
            if ((int)type < 0 || (int)type >= Kinds)
                return ResultType.Invalid;
            Update(call.Server.Users);
            int current = CurrentWeekId();
            var ranked = Ranked(call.Server.Users.All.Where(u => Of(u).WeekId == current), type);
            int rank = ranked.IndexOf(call.User) + 1;
            return new ResponseSeveralRank
            {
                Result = ResultType.OK,
                MyScore = Of(call.User).Scores[(int)type],
                MyRank = rank > 0 ? rank : -1,
                MyRankPercent = rank > 0 ? (rank * 100 + ranked.Count - 1) / ranked.Count : 0,
                RankShowType = rank > 0 ? RankShowType.Count : RankShowType.NoScore,
                UserInfo = ranked.Take(RankingSize).Select((u, i) => new EventUserPartInfo { userInfo = new UserPartInfo(u, false), EPTotal = Of(u).Scores[(int)type], Rank = i + 1 }).ToList(),
            };
        }

        /// <summary>
        /// A user's stickers, as they stand; handed to their owner's book, whose new stickers wait there
        /// until placed, they count as received from then on.
        /// </summary>
        static ResponseBase FetchResult(Call call)
        {
            var action = (FetchSeveralRankResultAction)call.Action;
            var user = call.Server.Users.FindUser(action.UserId ?? string.Empty);
            if (user == null)
                return ResultType.NotExistsUser;
            Update(call.Server.Users);
            var results = Of(user).Results;
            var response = new ResponseSeveralRankResult
            {
                Result = ResultType.OK,
                List = results.Select(r => new SeveralRankResultInfo { WeekId = r.WeekId, RankType = r.RankType, Rank = r.Rank, Received = r.Received }).ToList(),
            };
            if (user == call.User)
            {
                results.ForEach(r => r.Received = true);
                user.Info.StickerCount = results.Count;
            }
            return response;
        }
    }
}
