// Stand-in for the game server: its answers to the NPC order actions that only the server decides.
// Filling one box of an order takes its items from the user's storage; what the user lacks is
// bought with cash at the price BuyResourceAction asks, as BuyResourceUI hands it to this action.
// A box filled on a friend's farm is that friend's help request helped by this user; the friend
// takes the help in with NpcQuestHelpReceivedAction.
using System.Collections.Generic;
using Melvator.GameAction.NpcQuest;
using Melvator.GameAction.User;
using Melvator.Network;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Types;

namespace GameServer
{
    public static class NpcQuestRules
    {
        public static void Register(Dictionary<RequestType, Rule> rules)
        {
            rules[RequestType.NpcQuest_PartlyComplete] = PartlyComplete;
        }

        static ResponseBase PartlyComplete(Call call)
        {
            var action = (NpcQuestPartlyCompleteAction)call.Action;
            var user = call.User;
            var owner = string.IsNullOrEmpty(action.FriendUid) ? user : call.Server.Users.FindUser(action.FriendUid);
            if (owner == null)
                return ResultType.NotExistsUser;
            if (owner.NpcQuest == null || action.Index < 0 || action.Index >= owner.NpcQuest.Count || owner.NpcQuest[action.Index].Id != action.QuestId)
                return ResultType.NotExistsModel;
            var quest = owner.NpcQuest[action.Index];
            if (quest.Box == null || action.BoxIndex < 0 || action.BoxIndex >= quest.Box.Count)
                return ResultType.NotExistsModel;
            var box = quest.Box[action.BoxIndex];
            var response = new ResponseNpcQuest { NpcQuest = quest };
            if (box.Completed)
            {
                response.Result = ResultType.AlreadyCompleted;
                response.IsAlreadyCompleted = true;
                return response;
            }

            int lack = action.Material != null && action.Material.ContainsKey(box.DataId) ? action.Material[box.DataId] : 0;
            if (user.GetItemCount(box.DataId) + lack < box.Count)
                return ResultType.NotEnoughItem;
            if (lack > 0)
            {
                var bought = new BuyResourceAction(call.Context, new Dictionary<string, int> { { box.DataId, lack } }).Execute();
                if (bought.IsError())
                    return bought.Result;
                response.SetSpendCurrency("10200000", bought.SpendCash);
                response.SetEventSpendCurrency("10200000", bought.SpendCash);
            }
            user.SpendItem(box.DataId, box.Count);
            if (box.Count > lack)
                response.SetSpendItem(box.DataId, box.Count - lack);

            box.Completed = true;
            if (owner != user)
            {
                response.UserInfo = new UserPartInfo(user, false);
                if (HelpRules.Helped(call.Server.Users, owner, HelpRequestType.NpcQuest, string.Format("{0}:{1}:{2}", quest.Id, action.Index, action.BoxIndex), user))
                    SeveralRankRules.Count(user, SeveralRankType.Help, 1);
            }
            response.Result = ResultType.OK;
            return response;
        }
    }
}
