/*
 * Rule tests that run game actions directly against the client's user, without the scene loop.
 * RuleWorld.NewUser loads the master data, sets up a Farm with an empty terrain, and puts a newly
 * created user into User.Instance. Tests add table rows with AddRows and put facilities down with
 * Place, then execute actions through user.Context and check the ResultType and the models. Time
 * rules are tested by moving stored timestamps back rather than by waiting.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using GameServer;
using Melvator;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameAction.Facility;
using Melvator.GameAction.Factory;
using Melvator.GameAction.Field;
using Melvator.GameAction.Warehouse;
using Melvator.Model;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The user the client holds after its first sync: master data from data/tables, the new user
    /// the master data's initial values make, in User.Instance with the client's cash helper.
    /// </summary>
    static class RuleWorld
    {
        /// <summary>
        /// The ids of the new farm's field, its seed crop and its storage, as the tests use them.
        /// </summary>
        public const string Field = "03000001", Crop = "20100001", Storage = "02000001";

        /// <summary>
        /// The here parameter is filled in at the call site with the caller's source path, so the
        /// data folder is found next to the tests folder.
        /// </summary>
        public static User NewUser([CallerFilePath] string here = "")
        {
            StandIn.Reset();
            // The master data has to be loaded before the farm and the user are built, because the
            // new user's initial values come from it.
            new MasterData(Path.Combine(Path.GetDirectoryName(here), "..", "data"), "http://localhost").Load();
            // The farm scene's script with the empty grid its world starts from (Farm.InitWorld).
            new GameObject("Farm").AddComponent<Farm>().Terrain = new FarmTerrain(Define.FarmColSize, Define.FarmRowSize);
            // LoginRules.NewUser makes the schema of a new guest, and UpdateSchema loads it into
            // User.Instance.
            User.Instance.UpdateSchema(LoginRules.NewUser(new Session { UserId = "10001", SocialInfo = new SocialInfo { Uid = "guest" } }));
            // Cash spends in the actions go through CashHelper, so it is set up here before any
            // test spends.
            CashHelper.Init(new CashHelperClient());
            return User.Instance;
        }

        /// <summary>
        /// A static counter, so file names stay different across every test of the run.
        /// </summary>
        static int files;

        /// <summary>Adds rows, given as the JSON of a table file, to a master data table.</summary>
        public static void AddRows<T>(JsonStore<T> table, string json)
        {
            // The prefix increment makes the first file ruletests-1.qlt.
            string name = "ruletests-" + ++files + ".qlt";
            File.WriteAllText(Path.Combine(ResourceHelper.Path, name), json);
            // A table read already reads the file at once, not when it is next used.
            _ = table.Count;
            // The rows are read from the file written just above, which sits under
            // ResourceHelper.Path.
            table.LoadMore(name);
        }

        public static string ObjectIdOf(User user, string dataId)
        {
            // First throws if no facility has the data id; with several (the fields), it returns
            // the first in the dictionary's order.
            return user.Facility.First(f => f.Value.DataId == dataId).Key;
        }

        /// <summary>Puts a facility on the farm as a bought and built one.</summary>
        public static string Place(User user, string dataId, int col, int row)
        {
            // A new model with two slots, activated so that it counts as built.
            var model = new FacilityModel { DataId = dataId, SlotCount = 2 };
            model.SetColRow(col, row);
            model.Activate();
            // The id comes from the user, so it does not clash with the ids already in Facility.
            string objectId = user.NewFacilityObjectId();
            user.Facility[objectId] = model;
            return objectId;
        }
    }

    [Collection("Engine")]
    public class FarmRuleTests
    {
        [Fact]
        public void FieldProduceSpendsTheSeedAndIsRefusedOnABusyFieldOrWithoutSeeds()
        {
            var user = RuleWorld.NewUser();
            string field = RuleWorld.ObjectIdOf(user, RuleWorld.Field);
            // The new user starts with four seeds.
            Assert.Equal(4, user.GetItemCount(RuleWorld.Crop));

            // Passes false as the fourth argument.
            Assert.Equal(ResultType.OK, new FieldProduceAction(user.Context, field, RuleWorld.Crop, false).Execute().Result);
            Assert.Equal(3, user.GetItemCount(RuleWorld.Crop));
            Assert.Equal(new[] { RuleWorld.Crop }, user.Facility[field].Producing);
            // ProducingAt is set to the start time, which the gather test later moves back.
            Assert.True(user.Facility[field].ProducingAt > 0);

            // The same field is busy now, so a second planting is refused and no seed is spent.
            Assert.Equal(ResultType.Invalid, new FieldProduceAction(user.Context, field, RuleWorld.Crop, false).Execute().Result);
            Assert.Equal(3, user.GetItemCount(RuleWorld.Crop));

            // Spends the remaining three seeds so that the next try has none.
            user.SpendItem(RuleWorld.Crop, 3);
            // Skip(1) takes another field, so the refusal comes from the missing seeds and not
            // from a busy field.
            string other = user.Facility.Where(f => f.Value.DataId == RuleWorld.Field).Skip(1).First().Key;
            Assert.Equal(ResultType.NotEnoughItem, new FieldProduceAction(user.Context, other, RuleWorld.Crop, false).Execute().Result);
            Assert.Empty(user.Facility[other].Producing);
            // An unknown crop id gives NotExistsData, and an unknown object id gives
            // NotExistsModel.
            Assert.Equal(ResultType.NotExistsData, new FieldProduceAction(user.Context, other, "nothing", false).Execute().Result);
            Assert.Equal(ResultType.NotExistsModel, new FieldProduceAction(user.Context, "none", RuleWorld.Crop, false).Execute().Result);
        }

        [Fact]
        public void FieldGatherGivesTwoCropsAndExpAndEmptiesTheField()
        {
            var user = RuleWorld.NewUser();
            string field = RuleWorld.ObjectIdOf(user, RuleWorld.Field);
            // An empty field has nothing to gather.
            Assert.Equal(ResultType.Invalid, new FieldGatherAction(user.Context, field).Execute().Result);

            new FieldProduceAction(user.Context, field, RuleWorld.Crop, false).Execute();
            int exp = user.Info.Exp;
            // Not ripe before its minute (less the network's five seconds) is over.
            user.Facility[field].ProducingAt -= 50;
            Assert.Equal(ResultType.Invalid, new FieldGatherAction(user.Context, field).Execute().Result);
            Assert.Equal(3, user.GetItemCount(RuleWorld.Crop));
            // The start is now 55 seconds back, which is enough.
            user.Facility[field].ProducingAt -= 5;
            Assert.Equal(ResultType.OK, new FieldGatherAction(user.Context, field).Execute().Result);
            // The gather gives two crops (3 becomes 5) and one point of experience.
            Assert.Equal(5, user.GetItemCount(RuleWorld.Crop));
            Assert.Equal(exp + 1, (int)user.Info.Exp);
            Assert.Empty(user.Facility[field].Producing);
            // The field goes back to empty: no queue, and ProducingAt is 0.
            Assert.Equal(0L, user.Facility[field].ProducingAt);
            Assert.Equal(2, user.Status.TotalCrops);
            // The gather also counts toward the user's total crops and today's gather count.
            Assert.Equal(1, user.GatherCountOnToday);

            // The storage (capacity 50) can't take two more: nothing is harvested.
            new FieldProduceAction(user.Context, field, RuleWorld.Crop, false).Execute();
            // Moves the new planting a full minute back so that only the storage limit can refuse
            // it.
            user.Facility[field].ProducingAt -= 60;
            // The replant left 4 seeds, and 46 more fill the storage to its capacity of 50.
            user.EarnItem(RuleWorld.Crop, 46, true);
            var full = new FieldGatherAction(user.Context, field).Execute();
            Assert.Equal(ResultType.FullStorage, full.Result);
            // The result names the storage that is full.
            Assert.Equal(RuleWorld.Storage, full.CapacityFullWarehouseId);
            Assert.Equal(50, user.GetItemCount(RuleWorld.Crop));
            // The crop stays on the field to be gathered later.
            Assert.Equal(new[] { RuleWorld.Crop }, user.Facility[field].Producing);
        }

        [Fact]
        public void FieldInstantCompleteSpendsCashForTheTimeLeftAndIsRefusedWithoutIt()
        {
            var user = RuleWorld.NewUser();
            string field = RuleWorld.ObjectIdOf(user, RuleWorld.Field);
            // A field with nothing planted has nothing to finish.
            Assert.Equal(ResultType.Invalid, new FieldInstanceCompleteAction(user.Context, field, 0).Execute().Result);
            new FieldProduceAction(user.Context, field, RuleWorld.Crop, false).Execute();

            user.Info.FreeCash = 0;
            // The last argument, 60, is the time left to finish.
            Assert.Equal(ResultType.NotEnoughCash, new FieldInstanceCompleteAction(user.Context, field, 60).Execute().Result);
            // The refused completion leaves the field growing.
            Assert.Equal(FacilityState.InProgress, user.Facility[field].GetFieldState());

            user.Info.FreeCash = 20;
            Assert.Equal(ResultType.OK, new FieldInstanceCompleteAction(user.Context, field, 60).Execute().Result);
            // Some cash was spent, but no more than the 20 given.
            Assert.InRange((int)user.Info.FreeCash, 0, 19);
            Assert.Equal(FacilityState.Complete, user.Facility[field].GetFieldState());
            // The completed field can be gathered at once.
            Assert.Equal(ResultType.OK, new FieldGatherAction(user.Context, field).Execute().Result);
        }

        [Fact]
        public void DecorationIsStoredAndPlacedAgainOnFreeGroundOnly()
        {
            var user = RuleWorld.NewUser();
            // A 1x1 flower decoration row added to the facility table.
            RuleWorld.AddRows(ConstData.Instance.Facility, "{ \"05000001\": { \"Id\": \"05000001\", \"Type\": \"Deco\", \"DecoType\": \"Flower\", \"ColSize\": 1, \"RowSize\": 1 } }");
            // Placed at column 10, row 10.
            string deco = RuleWorld.Place(user, "05000001", 10, 10);

            // A field cannot be stored.
            Assert.Equal(ResultType.Invalid, new FacilityStoreAction(user.Context, RuleWorld.ObjectIdOf(user, RuleWorld.Field)).Execute().Result);
            Assert.Equal(ResultType.OK, new FacilityStoreAction(user.Context, deco).Execute().Result);
            Assert.True(user.Facility[deco].IsStored);

            // A column equal to Define.FarmColSize is refused, and the decoration stays stored.
            Assert.Equal(ResultType.NotLandable, new FacilityLandAction(user.Context, deco, "05000001", false, Define.FarmColSize, 12).Execute().Result);
            Assert.True(user.Facility[deco].IsStored);
            // An unknown object id asks for a sync.
            Assert.Equal(ResultType.NeedSync, new FacilityLandAction(user.Context, "none", "05000001", false, 12, 12).Execute().Result);
            // The true argument is the rotation flag, and it is saved on the model.
            Assert.Equal(ResultType.OK, new FacilityLandAction(user.Context, deco, "05000001", true, 12, 14).Execute().Result);
            Assert.False(user.Facility[deco].IsStored);
            Assert.Equal(12, user.Facility[deco].Col);
            Assert.Equal(14, user.Facility[deco].Row);
            Assert.True(user.Facility[deco].Rotate);
        }

        /// <summary>
        /// The factory and the food it makes, both added by NewFactory.
        /// </summary>
        const string Factory = "04000002", Food = "30100001";

        static string NewFactory(User user)
        {
            // A 3x3 factory, and a food made from one seed in 30 seconds for 3 experience.
            RuleWorld.AddRows(ConstData.Instance.Facility, "{ \"04000002\": { \"Id\": \"04000002\", \"Type\": \"Factory\", \"ColSize\": 3, \"RowSize\": 3 } }");
            RuleWorld.AddRows(ConstData.Instance.Item, "{ \"30100001\": { \"Id\": \"30100001\", \"Type\": \"Food\", \"FacilityId\": \"04000002\", \"UnlockLevel\": 1, " +
                "\"Materials\": [ { \"DataId\": \"20100001\", \"Count\": 1 } ], \"ProductionTime\": 30, \"ProductionExp\": 3 } }");
            // Placed built at column 10, row 10, with Place's two slots.
            return RuleWorld.Place(user, Factory, 10, 10);
        }

        [Fact]
        public void FactoryProduceQueuesWithinItsSlotsAndSpendsMaterials()
        {
            var user = RuleWorld.NewUser();
            string factory = NewFactory(user);
            var model = user.Facility[factory];

            // The seed is not made in this factory.
            Assert.Equal(ResultType.Invalid, new FactoryProduceAction(user.Context, factory, RuleWorld.Crop).Execute().Result);
            Assert.Equal(ResultType.NotExistsData, new FactoryProduceAction(user.Context, factory, "nothing").Execute().Result);
            Assert.Equal(ResultType.OK, new FactoryProduceAction(user.Context, factory, Food).Execute().Result);
            Assert.Equal(ResultType.OK, new FactoryProduceAction(user.Context, factory, Food).Execute().Result);
            // Two foods take one seed each: 4 becomes 2.
            Assert.Equal(2, user.GetItemCount(RuleWorld.Crop));
            Assert.Equal(new[] { Food, Food }, model.Producing);
            // The second waits behind the first, from the same start.
            Assert.Equal(model.ProducingFactoryAt[0], model.ProducingFactoryAt[1]);

            // Both slots are taken, so a third is refused.
            Assert.Equal(ResultType.NotEnoughSlotCapacity, new FactoryProduceAction(user.Context, factory, Food).Execute().Result);
            // Adds one disposable slot, then removes every seed so that the material check fails
            // first.
            model.DisposableSlotCount = 1;
            user.SpendItem(RuleWorld.Crop, 2);
            Assert.Equal(ResultType.NotEnoughItem, new FactoryProduceAction(user.Context, factory, Food).Execute().Result);
            // The refusal leaves the disposable slot unused.
            Assert.Equal(1, model.DisposableSlotCount);
            user.EarnItem(RuleWorld.Crop, 1);
            // With one seed back, the third food goes into the disposable slot, which is then
            // spent.
            Assert.Equal(ResultType.OK, new FactoryProduceAction(user.Context, factory, Food).Execute().Result);
            Assert.Equal(0, model.DisposableSlotCount);
            Assert.Equal(3, model.Producing.Count);
        }

        [Fact]
        public void FactoryGatherTakesTheFinishedHeadOnlyAndStartsTheNextFromItsEnd()
        {
            var user = RuleWorld.NewUser();
            string factory = NewFactory(user);
            var model = user.Facility[factory];
            new FactoryProduceAction(user.Context, factory, Food).Execute();
            new FactoryProduceAction(user.Context, factory, Food).Execute();
            // Nothing is finished yet.
            Assert.Equal(ResultType.Invalid, new FactoryGatherAction(user.Context, factory).Execute().Result);

            // The first finished five seconds ago; the second, queued behind it, is still running.
            model.ProducingFactoryAt[0] -= 35;
            // Both starts move back 35 seconds: the head ended 5 seconds ago, and the second, at
            // start + 60, has 25 seconds left.
            model.ProducingFactoryAt[1] -= 35;
            long start = model.ProducingFactoryAt[0];
            // The 2 seeds left plus 48 fill the storage to 50, so the finished food does not fit.
            user.EarnItem(RuleWorld.Crop, 48, true);
            Assert.Equal(ResultType.FullStorage, new FactoryGatherAction(user.Context, factory).Execute().Result);
            // The full storage leaves both entries queued.
            Assert.Equal(2, model.Producing.Count);

            // Takes the 48 back out so that the food fits.
            user.SpendItem(RuleWorld.Crop, 48);
            int exp = user.Info.Exp;
            Assert.Equal(ResultType.OK, new FactoryGatherAction(user.Context, factory).Execute().Result);
            Assert.Equal(1, user.GetItemCount(Food));
            // The food's ProductionExp of 3 is added.
            Assert.Equal(exp + 3, (int)user.Info.Exp);
            Assert.Equal(1, user.Status.TotalFoods);
            // Only the second entry is left, and its start is the head's end, start + 30.
            Assert.Equal(new[] { start + 30 }, model.ProducingFactoryAt);
            // The second is still running, so there is nothing to gather.
            Assert.Equal(ResultType.Invalid, new FactoryGatherAction(user.Context, factory).Execute().Result);
        }

        [Fact]
        public void FactoryInstantCompleteSpendsCashAndGivesTheRunningProduct()
        {
            var user = RuleWorld.NewUser();
            string factory = NewFactory(user);
            var model = user.Facility[factory];
            // An empty factory has nothing to finish.
            Assert.Equal(ResultType.Invalid, new FactoryInstanceCompleteAction(user.Context, factory, 0).Execute().Result);
            new FactoryProduceAction(user.Context, factory, Food).Execute();

            user.Info.FreeCash = 0;
            // Thirty seconds left, with no cash.
            Assert.Equal(ResultType.NotEnoughCash, new FactoryInstanceCompleteAction(user.Context, factory, 30).Execute().Result);
            Assert.Single(model.Producing);
            // The refusal gives no food and keeps the queue.
            Assert.Equal(0, user.GetItemCount(Food));

            user.Info.FreeCash = 20;
            Assert.Equal(ResultType.OK, new FactoryInstanceCompleteAction(user.Context, factory, 30).Execute().Result);
            Assert.InRange((int)user.Info.FreeCash, 0, 19);
            Assert.Equal(1, user.GetItemCount(Food));
            Assert.Empty(model.Producing);
            // The product is given and both the queue and its start times are emptied.
            Assert.Empty(model.ProducingFactoryAt);
        }

        [Fact]
        public void FactoryBuySlotSpendsTheSlotsCashPriceUpToTheMaximum()
        {
            var user = RuleWorld.NewUser();
            string factory = NewFactory(user);
            var model = user.Facility[factory];
            // A price row with no Value makes buying a slot Invalid.
            RuleWorld.AddRows(ConstData.Instance.Setting, "{ \"FacilitySlotCashPriceList\": { \"Id\": \"FacilitySlotCashPriceList\" } }");
            Assert.Equal(ResultType.Invalid, new FactoryBuySlotAction(user.Context, factory).Execute().Result);
            // The list "5, 8" sets a price of 5 for the first bought slot and 8 for the next.
            RuleWorld.AddRows(ConstData.Instance.Setting, "{ \"FacilitySlotCashPriceList\": { \"Id\": \"FacilitySlotCashPriceList\", \"Value\": \"5, 8\" } }");

            user.Info.FreeCash = 4;
            // Four cash is less than the first price of 5.
            Assert.Equal(ResultType.NotEnoughCash, new FactoryBuySlotAction(user.Context, factory).Execute().Result);
            Assert.Equal(2, model.SlotCount);
            user.Info.FreeCash = 20;
            Assert.Equal(ResultType.OK, new FactoryBuySlotAction(user.Context, factory).Execute().Result);
            Assert.Equal(ResultType.OK, new FactoryBuySlotAction(user.Context, factory).Execute().Result);
            Assert.Equal(4, model.SlotCount);
            // Two buys from 20 cost 5 + 8 and leave 7, with slots going from 2 to 4.
            Assert.Equal(7, (int)user.Info.FreeCash);

            // At Define.FactoryMaxSlotCount no further slot can be bought.
            model.SlotCount = Define.FactoryMaxSlotCount;
            Assert.Equal(ResultType.NotEnoughSlotCapacity, new FactoryBuySlotAction(user.Context, factory).Execute().Result);
            Assert.Equal(ResultType.NotExistsModel, new FactoryBuySlotAction(user.Context, "none").Execute().Result);
        }

        [Fact]
        public void WarehouseExpandSpendsItsMaterialsAndRaisesTheStorageLevel()
        {
            var user = RuleWorld.NewUser();
            user.Warehouse[RuleWorld.Storage].Level = 9;
            // No setting row matches level 9.
            Assert.Equal(ResultType.NotExistsData, new WarehouseExpandAction(user.Context, RuleWorld.Storage).Execute().Result);
            user.Warehouse[RuleWorld.Storage].Level = 1;
            RuleWorld.AddRows(ConstData.Instance.Item, "{ \"21000001\": { \"Id\": \"21000001\", \"Type\": \"StorageExpansionMaterial\" } }");
            // At level 1, the storage needs two of the expansion material.
            RuleWorld.AddRows(ConstData.Instance.WarehouseSetting, "{ \"1\": { \"Id\": \"1\", \"FacilityId\": \"02000001\", \"Level\": 1, \"Capacity\": 50, " +
                "\"UpgradeMaterialIds\": [ \"21000001\" ], \"UpgradeMaterialCount\": [ 2 ] } }");

            user.EarnItem("21000001", 1, true);
            // One is short of two, so the level stays 1.
            Assert.Equal(ResultType.NotEnoughItem, new WarehouseExpandAction(user.Context, RuleWorld.Storage).Execute().Result);
            Assert.Equal(1, user.Warehouse[RuleWorld.Storage].Level);

            user.EarnItem("21000001", 2, true);
            Assert.Equal(ResultType.OK, new WarehouseExpandAction(user.Context, RuleWorld.Storage).Execute().Result);
            // Earning 2 more makes 3; the expansion spends 2 and leaves 1.
            Assert.Equal(1, user.GetItemCount("21000001"));
            Assert.Equal(2, user.Warehouse[RuleWorld.Storage].Level);
            // The storage facility's own Level follows the warehouse's level.
            Assert.Equal(2, user.Facility[RuleWorld.ObjectIdOf(user, RuleWorld.Storage)].Level);
        }

        [Fact]
        public void BuildingFacilityIsActivatedWhenItsTimeIsUpOrFinishedAtOnceForCash()
        {
            var user = RuleWorld.NewUser();
            // A factory that takes 60 seconds to build.
            RuleWorld.AddRows(ConstData.Instance.Facility, "{ \"04000003\": { \"Id\": \"04000003\", \"Type\": \"Factory\", \"ColSize\": 3, \"RowSize\": 3, \"BuildTime\": 60 } }");
            // The sales row prices it at 10 game money, allows two, and gives 4 experience when
            // built.
            RuleWorld.AddRows(ConstData.Instance.SalesInformation, "{ \"1\": { \"Id\": \"1\", \"ObjectId\": \"04000003\", \"UnlockLevel\": 1, \"MaxCount\": 2, \"BuildExp\": 4, " +
                "\"PriceInfo\": [ { \"Currency\": \"GameMoney\", \"Price\": 10 } ] } }");
            // The buy response carries the new object id; two are bought so that both ways of
            // finishing can be tested.
            string first = ((ResponseBuyFacility)new FacilityBuyAction(user.Context, "04000003", false, 10, 10).Execute()).objectId;
            string second = ((ResponseBuyFacility)new FacilityBuyAction(user.Context, "04000003", false, 20, 10).Execute()).objectId;
            Assert.Equal(FacilityState.InProgress, user.Facility[first].GetBuildState());
            // The build time has not passed, so the factory cannot be activated yet.
            Assert.Equal(ResultType.Invalid, new FacilityActivateAction(user.Context, first).Execute().Result);

            user.Info.FreeCash = 0;
            Assert.Equal(ResultType.NotEnoughCash, new FacilityInstantCompleteAction(user.Context, first, "04000003", 60).Execute().Result);
            // The refused completion keeps level 0.
            Assert.Equal(0, user.Facility[first].Level);
            user.Info.FreeCash = 20;
            int exp = user.Info.Exp;
            Assert.Equal(ResultType.OK, new FacilityInstantCompleteAction(user.Context, first, "04000003", 60).Execute().Result);
            Assert.InRange((int)user.Info.FreeCash, 0, 19);
            Assert.Equal(1, user.Facility[first].Level);
            Assert.Equal(exp + 4, (int)user.Info.Exp);
            // An already built factory cannot be completed again.
            Assert.Equal(ResultType.Invalid, new FacilityInstantCompleteAction(user.Context, first, "04000003", 0).Execute().Result);

            // Moves the creation 60 seconds back so the build time is over.
            user.Facility[second].CreateAt -= 60;
            Assert.Equal(ResultType.OK, new FacilityActivateAction(user.Context, second).Execute().Result);
            Assert.Equal(1, user.Facility[second].Level);
            // The second build adds another 4 experience: exp + 8 in all.
            Assert.Equal(exp + 8, (int)user.Info.Exp);
        }

        [Fact]
        public void StoreAllStoresEveryPlacedDecorationButOneThatSpeedsUpAFactoryAndLandAllPlacesThemOnlyWhenAllFit()
        {
            var user = RuleWorld.NewUser();
            RuleWorld.AddRows(ConstData.Instance.Facility, "{ \"05000001\": { \"Id\": \"05000001\", \"Type\": \"Deco\", \"DecoType\": \"Flower\", \"ColSize\": 1, \"RowSize\": 1 }, " +
                "\"05000002\": { \"Id\": \"05000002\", \"Type\": \"Deco\", \"Rank\": \"SRare\", \"ColSize\": 1, \"RowSize\": 1, \"IntParams\": [ 20 ] } }");
            string flower = RuleWorld.Place(user, "05000001", 10, 10), rare = RuleWorld.Place(user, "05000002", 12, 10);
            // Links the rare decoration to a factory, which keeps it from being stored.
            user.Facility[rare].TimeReduceFacilityObjectId = "factory";
            string field = RuleWorld.ObjectIdOf(user, RuleWorld.Field);

            // A list that contains a field is refused as a whole, and the flower stays placed.
            Assert.Equal(ResultType.Invalid, new FacilityStoreAllAction(user.Context, new List<string> { flower, field }).Execute().Result);
            Assert.False(user.Facility[flower].IsStored);
            // A null list stores every placed decoration the rule allows: the flower is stored,
            // while the linked rare one and the field are not.
            Assert.Equal(ResultType.OK, new FacilityStoreAllAction(user.Context, null).Execute().Result);
            Assert.True(user.Facility[flower].IsStored);
            Assert.False(user.Facility[rare].IsStored);
            Assert.False(user.Facility[field].IsStored);

            var flowerThere = new FacilityLandInfo { ObjectId = flower, DataId = "05000001", Col = 20, Row = 20 };
            var rareOff = new FacilityLandInfo { ObjectId = rare, DataId = "05000002", Col = 22, Row = 20 };
            // A stored one comes out alone, through the placement that checks its limits.
            Assert.Equal(ResultType.Invalid, new FacilityLandAllAction(user.Context, new List<FacilityLandInfo> { flowerThere, rareOff }, null).Execute().Result);
            Assert.True(user.Facility[flower].IsStored);
            // The flower is landed alone at 10, 10, which leaves both decorations placed for the
            // batch move.
            Assert.Equal(ResultType.OK, new FacilityLandAction(user.Context, flower, "05000001", false, 10, 10).Execute().Result);
            rareOff.Col = Define.FarmColSize;
            // One position out of range refuses the whole batch, so the flower stays at column 10.
            Assert.Equal(ResultType.NotLandable, new FacilityLandAllAction(user.Context, new List<FacilityLandInfo> { flowerThere, rareOff }, null).Execute().Result);
            Assert.Equal(10, user.Facility[flower].Col);
            rareOff.Col = 22;
            Assert.Equal(ResultType.OK, new FacilityLandAllAction(user.Context, new List<FacilityLandInfo> { flowerThere, rareOff }, null).Execute().Result);
            Assert.False(user.Facility[flower].IsStored);
            // The batch moves both.
            Assert.Equal(new[] { 20, 20, 22 }, new[] { user.Facility[flower].Col, user.Facility[flower].Row, user.Facility[rare].Col });
        }

        [Fact]
        public void FactoryUpgradeSpendsItsJewelsAndRaisesEveryFactoryOfThatKind()
        {
            var user = RuleWorld.NewUser();
            // Two factories of the same kind, so the upgrade can be checked on both.
            string factory = NewFactory(user), other = RuleWorld.Place(user, Factory, 20, 10);
            RuleWorld.AddRows(ConstData.Instance.Item, "{ \"20602000\": { \"Id\": \"20602000\", \"Type\": \"Jewel\" } }");
            // The level-1 upgrade costs two jewels of the first kind.
            RuleWorld.AddRows(ConstData.Instance.FacilityUpgradeCost, "{ \"1\": { \"Id\": \"1\", \"DataId\": \"04000002\", \"Level\": 1, \"Jewel1\": 2 } }");
            // The time-reduce upgrade needs 3 upgrades first.
            RuleWorld.AddRows(ConstData.Instance.Setting, "{ \"FacilityUpgradeTimeReduceUnlockLevel\": { \"Id\": \"FacilityUpgradeTimeReduceUnlockLevel\", \"Value\": \"3\" } }");

            // The field's kind has no upgrade.
            Assert.Equal(ResultType.Invalid, new FacilityUpgradeAction(user.Context, RuleWorld.Field, FacilityUpgradeType.IncreaseExpReward).Execute().Result);
            // Time reduction opens only after three other upgrades.
            Assert.Equal(ResultType.Invalid, new FacilityUpgradeAction(user.Context, Factory, FacilityUpgradeType.ReduceTime).Execute().Result);
            user.EarnItem("20602000", 1, true);
            // One jewel is short of two.
            Assert.Equal(ResultType.NotEnoughItem, new FacilityUpgradeAction(user.Context, Factory, FacilityUpgradeType.IncreaseExpReward).Execute().Result);

            user.EarnItem("20602000", 1, true);
            Assert.Equal(ResultType.OK, new FacilityUpgradeAction(user.Context, Factory, FacilityUpgradeType.IncreaseExpReward).Execute().Result);
            Assert.Equal(0, user.GetItemCount("20602000"));
            Assert.Equal(1, user.Facility[factory].UpgradeInfo.IncreaseExpRewardLevel);
            // The upgrade is kept per kind, so both factories get the level.
            Assert.Equal(1, user.Facility[other].UpgradeInfo.IncreaseExpRewardLevel);
        }

        [Fact]
        public void FactoryBuyDisposableSlotSpendsASlotTicket()
        {
            var user = RuleWorld.NewUser();
            string factory = NewFactory(user);
            // Adds the currency row that gives the ticket.
            RuleWorld.AddRows(ConstData.Instance.Currency, "{ \"10600000\": { \"Id\": \"10600000\", \"Type\": \"SlotTicket\" } }");
            // The new user has no ticket.
            Assert.Equal(ResultType.NotEnoughSlotTicket, new FactoryBuyDisposableSlotAction(user.Context, factory).Execute().Result);
            user.Info.SlotTicket = 1;
            Assert.Equal(ResultType.OK, new FactoryBuyDisposableSlotAction(user.Context, factory).Execute().Result);
            Assert.Equal(0, user.Info.SlotTicket);
            Assert.Equal(1, user.Facility[factory].DisposableSlotCount);
        }

        [Fact]
        public void TimeReduceLinksARareDecorationToAnIdleFirstTrackFactoryAndShortensItsProduction()
        {
            var user = RuleWorld.NewUser();
            string first = NewFactory(user);
            // A second-track factory, a plain decoration, and a rare decoration with 20 in
            // IntParams.
            RuleWorld.AddRows(ConstData.Instance.Facility, "{ \"04000009\": { \"Id\": \"04000009\", \"Type\": \"Factory\", \"Track\": \"Second\", \"ColSize\": 2, \"RowSize\": 2 }, " +
                "\"05000001\": { \"Id\": \"05000001\", \"Type\": \"Deco\", \"ColSize\": 1, \"RowSize\": 1 }, " +
                "\"05000002\": { \"Id\": \"05000002\", \"Type\": \"Deco\", \"Rank\": \"SRare\", \"ColSize\": 1, \"RowSize\": 1, \"IntParams\": [ 20 ] } }");
            string second = RuleWorld.Place(user, "04000009", 20, 10);
            string plain = RuleWorld.Place(user, "05000001", 10, 20), rare = RuleWorld.Place(user, "05000002", 12, 20);

            // The plain decoration cannot reduce time.
            Assert.Equal(ResultType.NotExistsData, new FactorySetTimeReduceAction(user.Context, plain, first).Execute().Result);
            // A second-track factory is refused.
            Assert.Equal(ResultType.NotFactory, new FactorySetTimeReduceAction(user.Context, rare, second).Execute().Result);
            user.Facility[first].Producing.Add(Food);
            // A queued entry makes the factory busy, so the link is refused.
            user.Facility[first].ProducingFactoryAt.Add(Timer.GetTimestamp());
            Assert.Equal(ResultType.NotEmpty, new FactorySetTimeReduceAction(user.Context, rare, first).Execute().Result);

            user.Facility[first].Producing.Clear();
            user.Facility[first].ProducingFactoryAt.Clear();
            Assert.Equal(ResultType.OK, new FactorySetTimeReduceAction(user.Context, rare, first).Execute().Result);
            // The reduction percent is the rare decoration's IntParams value, 20.
            Assert.Equal(20, user.Facility[first].TimeReducePercent);
            Assert.Equal(rare, user.Facility[first].TimeReduceDecoObjectId);
            // The link is stored on both models, in both directions.
            Assert.Equal(first, user.Facility[rare].TimeReduceFacilityObjectId);
            // Twenty percent off the food's 30 seconds is 6, which leaves 24.
            Assert.Equal(24, user.Facility[first].CalcProductionTime(user, Food));

            // A null factory id removes the link from both sides.
            Assert.Equal(ResultType.OK, new FactorySetTimeReduceAction(user.Context, rare, null).Execute().Result);
            Assert.Equal(0, user.Facility[first].TimeReducePercent);
            Assert.Null(user.Facility[rare].TimeReduceFacilityObjectId);
        }
    }
}
