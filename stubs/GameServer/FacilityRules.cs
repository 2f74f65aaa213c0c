// Stand-in for the game server: its answers to the facility actions that only the server decides.
// A landmark takes the exp of stored decorations (their IntParams[1]) for game money
// (LandmarkGoldFomulaA per exp plus LandmarkGoldFomulaB per decoration, as LandmarkExpUpUI shows
// it); the decorations are used up, and at its LandmarkData's Exp the landmark goes up a level.
using System.Collections.Generic;
using Melvator.Data;
using Melvator.GameAction.Facility;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace GameServer
{
    public static class FacilityRules
    {
        public static void Register(Dictionary<RequestType, Rule> rules)
        {
            rules[RequestType.Facility_LandmarkExpUp] = LandmarkExpUp;
        }

        static ResponseBase LandmarkExpUp(Call call)
        {
            var action = (FacilityLandmarkExpUpAction)call.Action;
            var user = call.User;
            FacilityModel landmark;
            LandmarkData landmarkData;
            if (action.LandmarkId == null || !user.Facility.TryGetValue(action.LandmarkId, out landmark) || !user.TryGetLandmarkData(landmark, out landmarkData))
                return ResultType.NotExistsModel;
            if (action.ObjectIds == null || action.ObjectIds.Count == 0)
                return ResultType.Invalid;

            int goldPerExp = SettingData.GetSettingValueAsInteger("LandmarkGoldFomulaA", 1);
            int goldPerDeco = SettingData.GetSettingValueAsInteger("LandmarkGoldFomulaB", 0);
            int exp = 0, gold = 0;
            foreach (var objectId in action.ObjectIds)
            {
                FacilityModel deco;
                FacilityData data;
                if (!user.Facility.TryGetValue(objectId, out deco) || !deco.IsStored || !ConstData.Instance.Facility.TryGetValue(deco.DataId, out data)
                    || data.Type != FacilityType.Deco || data.IntParams == null || data.IntParams.Count < 2 || data.IntParams[1] <= 0)
                    return ResultType.Invalid;
                exp += data.IntParams[1];
                gold += data.IntParams[1] * goldPerExp + goldPerDeco;
            }
            if (!user.SpendCurrency("10100000", gold, "landmark_expup"))
                return ResultType.NotEnoughGameMoney;

            foreach (var objectId in action.ObjectIds)
                user.Facility.Remove(objectId);
            landmark.Exp += exp;
            if (landmark.Exp >= landmarkData.Exp)
            {
                landmark.Level = (landmark.Level > 0 ? landmark.Level : 1) + 1;
                landmark.Exp = 0;
            }

            var response = new ResponseLandmarkExpUp { Result = ResultType.OK, LandmarkId = action.LandmarkId, LandmarkModel = landmark, SpendObjectIdList = action.ObjectIds };
            response.SetSpendCurrency("10100000", gold);
            return response;
        }
    }
}
