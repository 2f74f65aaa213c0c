/*
 * One test opens the monthly quest window from its farm object, hands in the most of an item
 * allowed and takes the mission's reward. It works on a fresh data copy and checks the window's
 * labels against the server's stored user and its gift box.
 */
using System.Collections.Generic;
using System.Linq;
using GameServer;
using Melvator;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The monthly event quest: opened from its farm object beside the special storage, an item handed in
    // toward the current mission, the mission's reward taken to the gift box; and the server's rule.
    [Collection("Engine")]
    public class MonthlyQuestJobTests
    {
        const string Window = "UI Root/UIManager/EventQuestMonthlyUI/";

        [Fact]
        public void TheStartingWheatFillsTheFirstMissionWhoseRewardGoesToTheGiftBox()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                var user = server.Users.All.Single();
                Game.Click("Farm/MonthlyQuestObject");
                Assert.Equal("0/2", Game.Label(Window + "Slots[0]/MissionSlot/LabelCount"));
                // The time-left label is compared with the same Timer formatting of the server's
                // end time minus the current timestamp.
                Assert.Equal(Melvator.Util.Timer.ToString(user.EventQuestMonthly.EndAt - Melvator.Util.Timer.GetTimestamp()), Game.Label(Window + "LabelTimeLeft"));
                Game.Click(Window + "Slots[0]/BtnSubmit");
                // BtnMax picks as much as the mission can take; the first mission needs 2, so it
                // reads "2/2" afterwards.
                Game.Click("EventQuestSubmitSelectUI/BtnMax");
                Game.Click("EventQuestSubmitSelectUI/BtnOk");
                Game.RunUntilFound(Window + "Slots[0]/BtnReward");
                Assert.Equal("2/2", Game.Label(Window + "Slots[0]/MissionSlot/LabelCount"));
                Assert.Equal(2, user.GetItemCount("20100001"));
                // The reward-receive popup from the hand-in is closed first; only then is the
                // mission's reward button tapped.
                Game.Click("RewardReceiveUI/BtnClose");
                Game.Click(Window + "Slots[0]/BtnReward");

                Assert.Equal("Reward.Title.Reward", Game.Label("CommonUI/labelTitle"));
                Assert.NotNull(Game.Find(Window + "Slots[0]/Clear"));
                Assert.Equal("0/3", Game.Label(Window + "Slots[1]/MissionSlot/LabelCount"));
                // The reward lands in the server's gift box: its one entry holds a count of 100.
                Assert.Equal(100, server.Users.Gifts(user.UserId).Values.Single().GiftData.Count);
            }, Game.DataCopy());
        }

    }
}
