/*
 * Rule-level checks that call actions and server rules directly, without the UI. Answer builds a
 * fresh rule table from the gacha and landmark registrations and runs the rule for a request type
 * on the action's context. The worker test makes a user through RuleWorld, buys a worker, and
 * drives MelvatorFeedItemAction to check its food queue, exp and energy.
 */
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
        /// <summary>
        /// A new dictionary on each call, so no registrations carry over; indexing throws if
        /// neither registration covers the type.
        /// </summary>
        static ResponseBase Answer(RequestType type, ActionBase action)
        {
            var rules = new Dictionary<RequestType, Rule>();
            GachaRules.Register(rules);
            LandmarkRules.Register(rules);
            return rules[type](new Call { Action = action, Context = action.Context });
        }




        [Fact]
        public void AWorkerEatsItsQueuesHeadForFullExpUntilItsEnergyIsFullAndAsksNextForFoodOfAnotherFacility()
        {
            var user = RuleWorld.NewUser();
            Assert.Equal(ResultType.OK, new ShopMelvatorBuyAction(user.Context, "30001", "en").Execute().Result);
            var objectId = user.Qltons.Keys.Single();
            var worker = user.Qltons[objectId];
            var item = ConstData.Instance.Item;
            // A new worker starts with a five-item food queue, and no two neighbours in it come
            // from the same facility.
            Assert.Equal(5, worker.Queue.Count);
            for (int i = 1; i < worker.Queue.Count; i++)
                Assert.NotEqual(item[worker.Queue[i - 1].DataId].FacilityId, item[worker.Queue[i].DataId].FacilityId);

            var head = worker.Queue[0].DataId;
            // An empty id feeds the queue's head, which the user doesn't hold yet.
            Assert.Equal(ResultType.NotEnoughItem, new MelvatorFeedItemAction(user.Context, objectId, string.Empty, 0).Execute().Result);
            user.EarnItem(head, 2, true);
            // At zero energy the item's full MelvatorExp and MelvatorEnergy are gained, as
            // asserted next.
            worker.Energy = 0;
            Assert.Equal(ResultType.OK, new MelvatorFeedItemAction(user.Context, objectId, head, 1).Execute().Result);
            Assert.Equal(item[head].MelvatorExp, (int)worker.Exp);
            Assert.Equal(item[head].MelvatorEnergy, (int)worker.Energy);

            // Fed from its queue with its energy full (10): 65% of the exp (MelvatorEarnExpFactor), and the queue moves on.
            worker.Energy = 10;
            var second = worker.Queue[1].DataId;
            Assert.Equal(ResultType.OK, new MelvatorFeedItemAction(user.Context, objectId, string.Empty, 0).Execute().Result);
            // With a MelvatorExp of 10: 10 + (int)(10 * 0.65) = 16.
            Assert.Equal(item[head].MelvatorExp + (int)(item[head].MelvatorExp * 0.65f), (int)worker.Exp);
            Assert.Equal(0, user.GetItemCount(head));
            Assert.Equal(second, worker.Queue[0].DataId);
            // The queue is topped back up to five, still keeping neighbours from different
            // facilities.
            Assert.Equal(5, worker.Queue.Count);
            Assert.NotEqual(item[worker.Queue[3].DataId].FacilityId, item[worker.Queue[4].DataId].FacilityId);
        }
    }
}
