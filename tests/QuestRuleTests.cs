/*
 * These tests call game actions directly on a RuleWorld user, with neither client nor server
 * involved. Each checks the ResultType that Execute returns and how the user's state changes.
 * RuleWorld.AddRows supplies quest rows, so the quest test does not depend on the shipped tables.
 */
using Melvator.Data;
using Melvator.GameAction.NpcQuest;
using Melvator.GameAction.Quest;
using Melvator.Types;
using Melvator.Util;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class QuestRuleTests
    {
        [Fact]
        public void QuestCompleteTakesTheRequestedItemsGivesTheRewardsAndMovesToTheNextQuest()
        {
            var user = RuleWorld.NewUser();
            // Quest 1 asks for three crops and leads to quest 2, which asks for level 3.
            RuleWorld.AddRows(ConstData.Instance.Quest, "{ " +
                "\"1\": { \"Id\": \"1\", \"NextId\": \"2\", \"Type\": \"Main\", \"UnlockLevel\": 1, \"Missions\": [ { \"Type\": \"ItemRequest\", \"ParamId\": \"20100001\", \"Count\": 3 } ], " +
                "\"RewardGameMoney\": 50, \"RewardExp\": 5, \"RewardItemId\": \"20100001\", \"RewardItemCount\": 2 }, " +
                "\"2\": { \"Id\": \"2\", \"Type\": \"Main\", \"UnlockLevel\": 1, \"Missions\": [ { \"Type\": \"LevelCount\", \"Count\": 3 } ] } }");
            user.CreateQuest();
            Assert.Equal("1", user.Quests["Main"].Id);

            // The new user's 4 crops drop to 2, fewer than the 3 the quest asks for.
            user.SpendItem(RuleWorld.Crop, 2);
            Assert.Equal(ResultType.Invalid, new QuestCompleteAction(user.Context, "Main").Execute().Result);
            // A quest type that the user does not have is also refused.
            Assert.Equal(ResultType.Invalid, new QuestCompleteAction(user.Context, "Daily").Execute().Result);
            Assert.False(user.Quests["Main"].RewardReceived);

            // Trace: 2 + 2 = 4 crops. Completing takes 3, and the reward gives 2, which leaves the
            // 3 asserted below.
            user.EarnItem(RuleWorld.Crop, 2);
            int exp = user.Info.Exp;
            Assert.Equal(ResultType.OK, new QuestCompleteAction(user.Context, "Main").Execute().Result);
            Assert.Equal(3, user.GetItemCount(RuleWorld.Crop));
            // 500 starting coins plus the 50 reward.
            Assert.Equal(550, (int)user.Info.GameMoney);
            Assert.Equal(exp + 5, (int)user.Info.Exp);
            Assert.Equal("2", user.Quests["Main"].Id);
            Assert.False(user.Quests["Main"].RewardReceived);

            // The next quest asks for level 3.
            Assert.Equal(ResultType.Invalid, new QuestCompleteAction(user.Context, "Main").Execute().Result);
        }

        [Fact]
        public void AnOrderSlotIsRepairedInTurnForItsPriceAndOnlyWhileOrdersAreLeft()
        {
            var user = RuleWorld.NewUser();
            // Slot 1 cannot be repaired before slot 0.
            Assert.Equal(ResultType.Invalid, new NpcQuestRepairAction(user.Context, 1).Execute().Result);
            Assert.Equal(ResultType.OK, new NpcQuestRepairAction(user.Context, 0).Execute().Result);

            // The second slot costs 100 coins, and its order comes after the slot's waiting time.
            user.SpendCurrency("10100000", 450, string.Empty);
            Assert.Equal(ResultType.NotEnoughGameMoney, new NpcQuestRepairAction(user.Context, 1).Execute().Result);
            // The failed repair adds no order.
            Assert.Single(user.NpcQuest);
            user.EarnCurrency("10100000", 450, string.Empty);
            Assert.Equal(ResultType.OK, new NpcQuestRepairAction(user.Context, 1).Execute().Result);
            // 500 less 100 leaves 400 once the coins are restored.
            Assert.Equal(400, (int)user.Info.GameMoney);
            // The new order starts 58 to 60 s from now, allowing for time that passes during the
            // test.
            Assert.InRange(user.NpcQuest[1].StartedAt - Timer.GetTimestamp(), 58, 60);

            Assert.Equal(ResultType.OK, new NpcQuestRepairAction(user.Context, 2).Execute().Result);
            // The third slot is paid in free cash: 20 less 5 leaves 15.
            Assert.Equal(15, (int)user.Info.FreeCash);
            // No fourth slot exists.
            Assert.Equal(ResultType.NotExistsData, new NpcQuestRepairAction(user.Context, 3).Execute().Result);
        }

        [Fact]
        public void AnInstantCallChargesTheLongerOfTheClientsAndTheServersWaitAndIsFreeOnceTheNpcIsThere()
        {
            var user = RuleWorld.NewUser();
            // No order exists before the first repair.
            Assert.Equal(ResultType.Invalid, new NpcQuestInstantCallAction(user.Context, 0, 60).Execute().Result);
            new NpcQuestRepairAction(user.Context, 0).Execute();
            var order = user.NpcQuest[0];

            order.StartedAt = Timer.GetTimestamp() + 3600;
            // The client reports 60 s, but the server's wait is an hour. The price follows the
            // longer wait, as computed by Calculator for 3595 s.
            Assert.Equal(ResultType.OK, new NpcQuestInstantCallAction(user.Context, 0, 60).Execute().Result);
            Assert.Equal(20 - Calculator.TimeToCashValue(3595, true), (int)user.Info.FreeCash);
            Assert.True(order.StartedAt <= Timer.GetTimestamp());
            // The NPC is already there, so this second call is free and the cash stays at 8.
            Assert.Equal(ResultType.OK, new NpcQuestInstantCallAction(user.Context, 0, 0).Execute().Result);
            Assert.Equal(8, (int)user.Info.FreeCash);

            long later = Timer.GetTimestamp() + 36000;
            order.StartedAt = later;
            // A ten hour wait costs more than the cash left. The refused call leaves StartedAt
            // untouched.
            Assert.Equal(ResultType.NotEnoughCash, new NpcQuestInstantCallAction(user.Context, 0, 0).Execute().Result);
            Assert.Equal(later, order.StartedAt);
        }
    }
}
