using Melvator.Data;
using Melvator.GameAction.Quest;
using Melvator.Types;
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
            RuleWorld.AddRows(ConstData.Instance.Quest, "{ " +
                "\"1\": { \"Id\": \"1\", \"NextId\": \"2\", \"Type\": \"Main\", \"UnlockLevel\": 1, \"Missions\": [ { \"Type\": \"ItemRequest\", \"ParamId\": \"20100001\", \"Count\": 3 } ], " +
                "\"RewardGameMoney\": 50, \"RewardExp\": 5, \"RewardItemId\": \"20100001\", \"RewardItemCount\": 2 }, " +
                "\"2\": { \"Id\": \"2\", \"Type\": \"Main\", \"UnlockLevel\": 1, \"Missions\": [ { \"Type\": \"LevelCount\", \"Count\": 3 } ] } }");
            user.CreateQuest();
            Assert.Equal("1", user.Quests["Main"].Id);

            user.SpendItem(RuleWorld.Crop, 2);
            Assert.Equal(ResultType.Invalid, new QuestCompleteAction(user.Context, "Main").Execute().Result);
            Assert.Equal(ResultType.Invalid, new QuestCompleteAction(user.Context, "Daily").Execute().Result);
            Assert.False(user.Quests["Main"].RewardReceived);

            user.EarnItem(RuleWorld.Crop, 2);
            int exp = user.Info.Exp;
            Assert.Equal(ResultType.OK, new QuestCompleteAction(user.Context, "Main").Execute().Result);
            Assert.Equal(3, user.GetItemCount(RuleWorld.Crop));
            Assert.Equal(550, (int)user.Info.GameMoney);
            Assert.Equal(exp + 5, (int)user.Info.Exp);
            Assert.Equal("2", user.Quests["Main"].Id);
            Assert.False(user.Quests["Main"].RewardReceived);

            // The next quest asks for level 3.
            Assert.Equal(ResultType.Invalid, new QuestCompleteAction(user.Context, "Main").Execute().Result);
        }
    }
}
