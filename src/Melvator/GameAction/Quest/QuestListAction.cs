/*
 * Declares the quest-list request, carrying the user's level; Execute does no local work.
 */
namespace Melvator.GameAction.Quest
{
    using Melvator.Attribute;
    using Melvator.Context;
    using Melvator.Network;
    using Melvator.Response;
    using Melvator.Types;

    [ActionInfo(RequestType.Quest_List, typeof(ResponseQuestList))]
    public class QuestListAction : ActionBase
    {
        public QuestListAction(BaseSessionContext context, int userLevel)
            : base(context)
        {
            this.UserLevel = userLevel;
        }

        public int UserLevel { get; set; }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            // Always returns RunOnServer without touching user state; the method is marked with
            // RunOnServerType.EmptyClient.
            return ResultType.RunOnServer;
        }
    }
}
