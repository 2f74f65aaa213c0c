using System.Collections.Generic;
using System.Linq;
using Melvator.Data;
using Melvator.Model;
using Melvator.Struct;
using Melvator.Types;
using Newtonsoft.Json;
using Xunit;

namespace Tests
{
    public class ModelTests
    {
        [Fact]
        public void FixTaskListIsParsedFromItsTextAndStopsAtTheFirstMalformedEntry()
        {
            // Each "id,count" entry becomes a task with DataId and Count, in list order.
            var data = new BoardQuestFixTaskData { FixTaskInfoStr = new List<string> { "wheat,3", "corn,12" } };
            data.TrimMaterialListStr();
            Assert.Equal(new[] { "wheat:3", "corn:12" }, data.FixTaskInfoList.Select(t => t.DataId + ":" + t.Count));

            // "broken" has no comma, so parsing stops there: the list holds the milk task and a
            // null, and "egg,2" is never read.
            data.FixTaskInfoStr = new List<string> { "milk,1", "broken", "egg,2" };
            data.TrimMaterialListStr();
            Assert.Equal(2, data.FixTaskInfoList.Count);
            Assert.Equal("milk", data.FixTaskInfoList[0].DataId);
            Assert.Null(data.FixTaskInfoList[1]);

            // An empty entry gives a one-element list holding null, not an empty list.
            data.FixTaskInfoStr = new List<string> { "" };
            data.TrimMaterialListStr();
            Assert.Equal(new FixTaskInfo[] { null }, data.FixTaskInfoList);
        }

        [Fact]
        public void UserShopSlotIsSoldWithABuyerAndChangedOnlyByItemQuantityOrPrice()
        {
            // A buyer id on a filled slot makes it sold as well as non-empty.
            var slot = new UserShopModel { ItemID = "egg", Quantity = 2, Price = 10, BuyerUserId = "buyer", EntryAt = 5 };
            Assert.True(slot.IsSold);
            Assert.False(slot.IsEmpty);
            // EntryAt and the buyer differ here, yet the slot counts as unchanged; only ItemID,
            // Quantity and Price are compared.
            Assert.False(slot.IsChanged(new UserShopModel { ItemID = "egg", Quantity = 2, Price = 10, EntryAt = 9 }));
            Assert.True(slot.IsChanged(new UserShopModel { ItemID = "egg", Quantity = 3, Price = 10 }));
            Assert.True(slot.IsChanged(new UserShopModel { ItemID = "egg", Quantity = 2, Price = 11 }));
            Assert.True(slot.IsChanged(new UserShopModel { ItemID = "milk", Quantity = 2, Price = 10 }));

            // MakeEmpty clears the slot's price and entry time and drops the buyer, so IsSold
            // turns false.
            slot.MakeEmpty();
            Assert.True(slot.IsEmpty);
            Assert.False(slot.IsSold);
            Assert.Equal(0, (int)slot.Price);
            Assert.Equal(0L, slot.EntryAt);
        }

        [Fact]
        public void WarehouseTotalAddsEveryStoredCount()
        {
            // An empty warehouse totals 0; after wheat 4 and egg 7 the total is 4 + 7 = 11.
            var warehouse = new WarehouseModel();
            Assert.Equal(0, warehouse.GetTotalCount());
            warehouse.Storage["wheat"] = 4;
            warehouse.Storage["egg"] = 7;
            Assert.Equal(11, warehouse.GetTotalCount());
        }

        [Fact]
        public void QuestInitResetsProgressForTheNewQuest()
        {
            var quest = new QuestModel("q1", 2);
            quest.MissionsCount[1] = 5;
            quest.RewardReceived = true;
            quest.VisitedUser.Add("friend");

            // Init takes the new id and sizes MissionsCount to the new count, here three zeros. It
            // also clears the reward flag and the visited users.
            quest.Init("q2", 3);
            Assert.Equal("q2", quest.Id);
            Assert.Equal(new[] { 0, 0, 0 }, quest.MissionsCount);
            Assert.False(quest.RewardReceived);
            Assert.Empty(quest.VisitedUser);
        }

        [Fact]
        public void CountersAtTheirDefaultsAreLeftOutOfTheJsonAndRestoredWhenAbsent()
        {
            // Only the counter set away from its default is written to the JSON; the others are
            // left out.
            var json = JsonConvert.SerializeObject(new UserStatusModel { TotalCrops = 3 });
            Assert.Equal("{\"TotalCrops\":3}", json);
            // Absent counters read back as 0, and MainStory stays null.
            var read = JsonConvert.DeserializeObject<UserStatusModel>("{\"TotalFoods\":2}");
            Assert.Equal(2, read.TotalFoods);
            Assert.Equal(0, read.TotalCrops);
            Assert.Null(read.MainStory);
        }

        [Fact]
        public void GachaInfoInitsOnlyOnceAndClearKeepsItsSlotsButEmptiesThem()
        {
            var info = new GachaBoughtInfo();
            info.Init();
            info.GatherDecoIds[RarityType.Normal] = new List<string> { "deco" };
            info.CheckAllGetRarityTypes[1] = true;
            info.CurPeakCount = 4;
            // The second Init leaves CurPeakCount at 4, so Init does not reset data that is
            // already set.
            info.Init();
            Assert.Equal(4, info.CurPeakCount);

            // Clear zeroes the peak count and sets all three rarity flags to false, but keeps the
            // Normal list, now empty.
            info.Clear();
            Assert.Equal(0, info.CurPeakCount);
            Assert.Equal(new[] { false, false, false }, info.CheckAllGetRarityTypes);
            Assert.Empty(info.GatherDecoIds[RarityType.Normal]);
        }
    }
}
