// Stand-in for the game server: a landmark's exp up, which only the server decides. The decorations
// chosen from storage (at most ten, each one with exp, its FacilityData IntParams[1]) are used up;
// the landmark earns their exp and costs game money for each, exp x LandmarkGoldFomulaA +
// LandmarkGoldFomulaB, as the client's LandmarkExpUpUI shows. When its exp reaches the LandmarkData
// Exp of its level and a next level exists, it goes up a level and keeps the rest of the exp.
using System.Collections.Generic;
using System.Linq;
using Melvator.Data;
using Melvator.GameAction.Facility;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace GameServer
{
    public static class LandmarkRules
    {
        const int MaxSelect = 10;

        public static void Register(Dictionary<RequestType, Rule> rules)
        {
            rules[RequestType.Facility_LandmarkExpUp] = ExpUp;
        }

        static ResponseBase ExpUp(Call call)
        {
            var action = (FacilityLandmarkExpUpAction)call.Action;
            var user = call.User;
            FacilityModel landmark;
            LandmarkData data;
            if (action.LandmarkId == null || !user.Facility.TryGetValue(action.LandmarkId, out landmark))
                return ResultType.NotExistsModel;
            if (!user.TryGetLandmarkData(action.LandmarkId, out data))
                return ResultType.NotExistsData;
            List<string> ids = action.ObjectIds == null ? new List<string>() : action.ObjectIds.Distinct().ToList();
            if (ids.Count == 0 || ids.Count > MaxSelect || ids.Contains(action.LandmarkId))
                return ResultType.Invalid;

            int a = SettingData.GetSettingValueAsInteger("LandmarkGoldFomulaA", 1);
            int b = SettingData.GetSettingValueAsInteger("LandmarkGoldFomulaB", 0);
            int exp = 0, gold = 0;
            foreach (string id in ids)
            {
                FacilityModel deco;
                FacilityData decoData;
                if (!user.Facility.TryGetValue(id, out deco) || !deco.IsStored)
                    return ResultType.NotExistsModel;
                if (!ConstData.Instance.Facility.TryGetValue(deco.DataId, out decoData) || decoData.Type != FacilityType.Deco
                    || decoData.IntParams == null || decoData.IntParams.Count < 2 || decoData.IntParams[1] <= 0)
                    return ResultType.Invalid;
                exp += decoData.IntParams[1];
                gold += decoData.IntParams[1] * a + b;
            }
            if (!user.SpendCurrency("10100000", gold, "landmark_exp_up"))
                return ResultType.NotEnoughGameMoney;

            foreach (string id in ids)
                user.Facility.Remove(id);
            landmark.Exp += exp;
            LandmarkData next = ConstData.Instance.Landmark.Find(x => x.DataId == landmark.DataId && x.Level == landmark.Level + 1);
            if (next != null && landmark.Exp >= data.Exp)
            {
                landmark.Exp -= data.Exp;
                landmark.Level++;
            }

            var response = new ResponseLandmarkExpUp { Result = ResultType.OK, LandmarkId = action.LandmarkId, LandmarkModel = landmark, SpendObjectIdList = ids };
            response.SetSpendCurrency("10100000", gold);
            response.SetEventSpendCurrency("10100000", gold);
            return response;
        }
    }
}
