/*
 * Test-menu request that names one CheatType and, for EarnDeco, the DataIds to use. Execute only
 * returns RunOnServer, so the change itself happens on the server.
 */
namespace Melvator.GameAction.Debug
{
    using Melvator.Attribute;
    using Melvator.Context;
    using Melvator.Network;
    using Melvator.Response;
    using Melvator.Types;

    /// <summary>
    /// Cheat of the test menu: the server changes the user as the cheat type says (DataIds holds
    /// the deco ids for EarnDeco); the client shows the result afterwards.
    /// </summary>
    [ActionInfo(RequestType.Cheat,
      typeof(ResponseBase), ActionInfoOption.Default)]
    public class CheatAction : ActionBase
    {
        /// <summary>
        /// The 31 members take implicit values 0 to 30 in declaration order. Inserting or moving
        /// one therefore shifts the number of every member after it.
        /// </summary>
        public enum CheatType
        {
            LEVELUP,
            LEVELUP_10,
            RESET_QLTONHOUSE,
            RESET_WAREHOUSE,
            RESET_BOARDQUEST,
            Cash_1000,
            GameMoney_10000,
            MelvatorPoint_100,
            MelvatorPoint2_100,
            MelvatorPoint3_100,
            MelvatorPoint4_100,
            SlotTicket_10,
            GachaTicket_10,
            GiftCoin_1000,
            ReduceTime_10Min,
            ReduceTime_60Min,
            ReduceTime_24Hour,
            PowerExp,
            ClearMainQuest,
            ClearMain2Quest,
            ClearSocialQuest,
            PassOneDay,
            RefreshDaily,
            EventNewYear,
            AdvFull,
            Basket1Full,
            Basket2Full,
            Basket3Full,
            AllItem10,
            DeactivateWithoutBlock,
            EarnDeco,
        }

        public CheatType Type { get; set; }

        /// <summary>
        /// Stored as given, with no check, whatever the Type.
        /// </summary>
        public string[] DataIds { get; set; }

        /// <summary>
        /// Keeps both values unchanged.
        /// </summary>
        public CheatAction(BaseSessionContext context, CheatType type, string[] dataIds) : base(context)
        {
            Type = type;
            DataIds = dataIds;
        }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return (ResponseBase)ResultType.RunOnServer;
        }
    }
}
