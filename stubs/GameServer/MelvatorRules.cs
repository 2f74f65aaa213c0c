// Stand-in for the game server: its answers to the worker (Melvator) actions that only the server
// decides.
using System.Collections.Generic;
using Melvator.GameAction.ShopMelvator;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace GameServer
{
    public static class MelvatorRules
    {
        public static void Register(Dictionary<RequestType, Rule> rules)
        {
            rules[RequestType.Melvator_NameSubmit] = NameSubmit;
        }

        static ResponseBase NameSubmit(Call call)
        {
            var action = (MelvatorNameSubmitAction)call.Action;
            MelvatorModel melvator;
            if (string.IsNullOrEmpty(action.Text))
                return ResultType.Invalid;
            if (action.ObjectId == null || call.User.Qltons == null || !call.User.Qltons.TryGetValue(action.ObjectId, out melvator))
                return ResultType.NotExistsMelvator;
            melvator.Name = action.Text;
            return ResultType.OK;
        }
    }
}
