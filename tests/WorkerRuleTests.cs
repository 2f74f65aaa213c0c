using System.Collections.Generic;
using System.Linq;
using GameServer;
using Melvator.Data;
using Melvator.GameAction;
using Melvator.GameAction.Facility;
using Melvator.GameAction.Gacha;
using Melvator.GameAction.ShopMelvator;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;
using Xunit;

namespace Tests
{
    // The rules of area H: the gacha's price and draws, a landmark's exp up, a worker's food.
    [Collection("Engine")]
    public class WorkerRuleTests
    {
        static ResponseBase Answer(RequestType type, ActionBase action)
        {
            var rules = new Dictionary<RequestType, Rule>();
            GachaRules.Register(rules);
            LandmarkRules.Register(rules);
            return rules[type](new Call { Action = action, Context = action.Context });
        }

        [Fact]
        public void TheGachaIsFreeOnlyForItsFirstDrawsThenTakesCashOrATicketAndRefusesWhatIsShortOrClosed()
        {
            var user = RuleWorld.NewUser();
            var gacha = ConstData.Instance.Gacha["1"];
            Assert.Equal(ResultType.NotExistsData, Answer(RequestType.Gacha_Buy, new GachaBuyAction(user.Context, GachaBuyType.Free, "9")).Result);
            Assert.Equal(ResultType.Invalid, Answer(RequestType.Gacha_Buy, new GachaBuyAction(user.Context, GachaBuyType.Cash, "1")).Result);
            Assert.Equal(ResultType.OK, Answer(RequestType.Gacha_Buy, new GachaBuyAction(user.Context, GachaBuyType.Free, "1")).Result);
            Assert.Equal(ResultType.Invalid, Answer(RequestType.Gacha_Buy, new GachaBuyAction(user.Context, GachaBuyType.Free, "1")).Result);

            Assert.Equal(ResultType.NotEnoughGachaTicket, Answer(RequestType.Gacha_Buy, new GachaBuyAction(user.Context, GachaBuyType.Ticket, "1")).Result);
            user.Info.GachaTicket = gacha.TicketPrice;
            Assert.Equal(ResultType.OK, Answer(RequestType.Gacha_Buy, new GachaBuyAction(user.Context, GachaBuyType.Ticket, "1")).Result);
            Assert.Equal(0, user.Info.GachaTicket);

            user.Info.FreeCash = gacha.CashMany - 1;
            Assert.Equal(ResultType.NotEnoughCash, Answer(RequestType.Gacha_BuyMany, new GachaBuyManyAction(user.Context, GachaBuyType.CashMany, "1")).Result);
            user.Info.FreeCash = gacha.CashMany;
            var many = (ResponseGachaBuyMany)Answer(RequestType.Gacha_BuyMany, new GachaBuyManyAction(user.Context, GachaBuyType.CashMany, "1"));
            Assert.Equal(gacha.ManyCount, many.FacilityIds.Count);
            Assert.Equal(0, (int)user.Info.Cash);
            // Every draw's decorations are in storage: one free, one for a ticket, ManyCount for cash.
            var items = ConstData.Instance.GachaItem.FindAll(x => x.GachaId == "1");
            Assert.Equal(2 + gacha.ManyCount, user.GachaDecoBuyCount["1"].Values.Sum());
            Assert.Equal(user.GachaDecoBuyCount["1"].Sum(p => p.Value * items.Single(i => i.DataId == p.Key).Count), user.Facility.Values.Count(f => f.IsStored));

            gacha.IsPermanent = false;
            gacha.CloseDate = "2020-06-01T00:00:00Z";
            Assert.Equal(ResultType.InvalidPeriod, Answer(RequestType.Gacha_Buy, new GachaBuyAction(user.Context, GachaBuyType.Cash, "1")).Result);
        }

        [Fact]
        public void AGachaDrawsItsRaritiesByTheirWeightsAndOnlyAmongItsOwnItems()
        {
            var user = RuleWorld.NewUser();
            var gacha = ConstData.Instance.Gacha["1"];
            gacha.FirstFree = 0;
            gacha.SrareWeight = 0;
            gacha.RareWeight = 0;
            RuleWorld.AddRows(ConstData.Instance.GachaItem, "{ \"9\": { \"Id\": \"9\", \"GachaId\": \"2\", \"DataId\": \"90000003\", \"Rarity\": \"Normal\", \"Count\": 1, \"Weight\": 100 } }");
            user.Info.FreeCash = gacha.Cash * 5;
            for (int i = 0; i < 5; i++)
                Assert.Equal("90000001", ((ResponseGachaBuy)Answer(RequestType.Gacha_Buy, new GachaBuyAction(user.Context, GachaBuyType.Cash, "1"))).FacilityId);
        }

        [Fact]
        public void ALandmarkTakesOnlyStoredDecorationsWithExpLevelsUpAtItsExpAndRefusesWhenGameMoneyIsShort()
        {
            var user = RuleWorld.NewUser();
            string landmark = RuleWorld.ObjectIdOf(user, "90100001");
            var decos = user.EarnDeco("90000003", 2).ToList();
            var placed = RuleWorld.Place(user, "90000003", 10, 10);
            int exp = ConstData.Instance.Facility["90000003"].IntParams[1];

            Assert.Equal(ResultType.NotExistsModel, Answer(RequestType.Facility_LandmarkExpUp, new FacilityLandmarkExpUpAction(user.Context, landmark, new List<string> { placed }, 0)).Result);
            Assert.Equal(ResultType.Invalid, Answer(RequestType.Facility_LandmarkExpUp, new FacilityLandmarkExpUpAction(user.Context, landmark, new List<string> { landmark }, 0)).Result);
            user.Info.GameMoney = 2 * exp - 1;
            Assert.Equal(ResultType.NotEnoughGameMoney, Answer(RequestType.Facility_LandmarkExpUp, new FacilityLandmarkExpUpAction(user.Context, landmark, decos, 0)).Result);
            Assert.True(decos.All(user.Facility.ContainsKey));

            user.Info.GameMoney = 2 * exp;
            var answer = (ResponseLandmarkExpUp)Answer(RequestType.Facility_LandmarkExpUp, new FacilityLandmarkExpUpAction(user.Context, landmark, decos, 0));
            // Level 1 needs 30 exp: the 80 of two decorations raise it to level 2 with 50 left.
            var level1 = ConstData.Instance.Landmark.Find(x => x.DataId == "90100001" && x.Level == 1);
            Assert.Equal(2, answer.LandmarkModel.Level);
            Assert.Equal(2 * exp - level1.Exp, answer.LandmarkModel.Exp);
            Assert.Equal(0, (int)user.Info.GameMoney);
            Assert.False(decos.Any(user.Facility.ContainsKey));
        }

        [Fact]
        public void AWorkerEatsItsQueuesHeadForFullExpUntilItsEnergyIsFullAndAsksNextForFoodOfAnotherFacility()
        {
            var user = RuleWorld.NewUser();
            Assert.Equal(ResultType.OK, new ShopMelvatorBuyAction(user.Context, "30001", "en").Execute().Result);
            var objectId = user.Qltons.Keys.Single();
            var worker = user.Qltons[objectId];
            var item = ConstData.Instance.Item;
            Assert.Equal(5, worker.Queue.Count);
            for (int i = 1; i < worker.Queue.Count; i++)
                Assert.NotEqual(item[worker.Queue[i - 1].DataId].FacilityId, item[worker.Queue[i].DataId].FacilityId);

            var head = worker.Queue[0].DataId;
            Assert.Equal(ResultType.NotEnoughItem, new MelvatorFeedItemAction(user.Context, objectId, string.Empty, 0).Execute().Result);
            user.EarnItem(head, 2, true);
            worker.Energy = 0;
            Assert.Equal(ResultType.OK, new MelvatorFeedItemAction(user.Context, objectId, head, 1).Execute().Result);
            Assert.Equal(item[head].MelvatorExp, (int)worker.Exp);
            Assert.Equal(item[head].MelvatorEnergy, (int)worker.Energy);

            // Fed from its queue with its energy full (10): 65% of the exp (MelvatorEarnExpFactor), and the queue moves on.
            worker.Energy = 10;
            var second = worker.Queue[1].DataId;
            Assert.Equal(ResultType.OK, new MelvatorFeedItemAction(user.Context, objectId, string.Empty, 0).Execute().Result);
            Assert.Equal(item[head].MelvatorExp + (int)(item[head].MelvatorExp * 0.65f), (int)worker.Exp);
            Assert.Equal(0, user.GetItemCount(head));
            Assert.Equal(second, worker.Queue[0].DataId);
            Assert.Equal(5, worker.Queue.Count);
            Assert.NotEqual(item[worker.Queue[3].DataId].FacilityId, item[worker.Queue[4].DataId].FacilityId);
        }
    }
}
