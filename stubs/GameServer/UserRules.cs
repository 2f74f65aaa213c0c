// Stand-in for the game server: its answers to the user's own actions that only the server decides
// (name, comment, profile picture, purchase, tutorial skip, the full level cheat, the client's
// error log).
using System;
using System.Collections.Generic;
using System.Linq;
using Melvator.Data;
using Melvator.GameAction;
using Melvator.GameAction.Log;
using Melvator.GameAction.User;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace GameServer
{
    public static class UserRules
    {
        public static void Register(Dictionary<RequestType, Rule> rules)
        {
            rules[RequestType.UserNameSubmit] = NameSubmit;
            rules[RequestType.UserCommentSubmit] = CommentSubmit;
            rules[RequestType.Tutorial] = TutorialSkip;
            rules[RequestType.ClientErrorWrite] = ClientErrorWrite;
            rules[RequestType.UserProfileSet] = ProfileUpload;
            rules[RequestType.PurchaseProduct] = Purchase;
            rules[RequestType.SetFullLevel] = SetFullLevel;
        }

        /// <summary>
        /// Takes a name no other user has. Sent at the end of the tutorial, it also carries where
        /// the tutorial placed the farm's facilities and when their production began.
        /// </summary>
        static ResponseBase NameSubmit(Call call)
        {
            var action = (UserNameSubmitAction)call.Action;
            if (string.IsNullOrEmpty(action.Text))
                return ResultType.Invalid;
            if (call.Server.Users.NameTaken(action.Text, call.User))
                return ResultType.DuplicateName;
            call.User.Info.Name = action.Text;

            var tutorial = action.TutorialInfo;
            if (tutorial != null)
            {
                Place(call, tutorial.feedMillObjectId, tutorial.feedMillCol, tutorial.feedMillRow, f => { if (f.ProducingFactoryAt.Count > 0) f.ProducingFactoryAt[0] = tutorial.chickenFeedProducingAt; });
                for (int i = 0; tutorial.fieldsObjectId != null && i < tutorial.fieldsObjectId.Count; i++)
                    Place(call, tutorial.fieldsObjectId[i], tutorial.fieldsCol[i], tutorial.fieldsRow[i], f => { if (f.Producing.Count > 0) f.ProducingAt = tutorial.cornProducingAt; });
                Place(call, tutorial.ovenObjectId, tutorial.ovenCol, tutorial.ovenRow, f => { if (f.ProducingFactoryAt.Count > 0) f.ProducingFactoryAt[0] = tutorial.breadProducingAt; });
            }
            return ResultType.OK;
        }

        static void Place(Call call, string objectId, int col, int row, Action<FacilityModel> producing)
        {
            FacilityModel facility;
            if (objectId == null || !call.User.Facility.TryGetValue(objectId, out facility))
                return;
            facility.SetColRow(col, row);
            producing(facility);
        }

        static ResponseBase CommentSubmit(Call call)
        {
            call.User.Info.Comment = ((UserCommentSubmitAction)call.Action).Text;
            return ResultType.OK;
        }

        /// <summary>Skipping: the action has already marked the steps on the server's copy as on the client's.</summary>
        static ResponseBase TutorialSkip(Call call)
        {
            return ResultType.OK;
        }

        /// <summary>Keeps the uploaded picture and serves it at /profile/{user id}.</summary>
        static ResponseBase ProfileUpload(Call call)
        {
            var image = ((UserProfileUploadAction)call.Action).Image;
            if (image == null || image.Length == 0)
                return ResultType.Invalid;
            var user = call.User;
            call.Server.Users.Pictures[user.UserId] = image;
            user.Info.ProfileUrl = string.Format("{0}/profile/{1}", call.Server.Url, user.UserId);
            user.Info.IsProfileCustomized = true;
            return new ResponseUserProfileUpload { Result = ResultType.OK, Url = user.Info.ProfileUrl };
        }

        /// <summary>No purchase is ever paid: the store stand-in answers unpaid, so no receipt validates.</summary>
        static ResponseBase Purchase(Call call)
        {
            return ResultType.PaymentValidationFailed;
        }

        /// <summary>The cheat: the top level of PlayerData, with the tutorial's steps done as a skip marks them.</summary>
        static ResponseBase SetFullLevel(Call call)
        {
            var user = call.User;
            user.Info.Level = ConstData.Instance.Player.Values.Max(p => p.Level);
            user.Info.Exp = 0;
            for (int step = 1; step <= 15; step++)
                user.TutorialStep[step] = 1;
            return ResultType.OK;
        }

        static ResponseBase ClientErrorWrite(Call call)
        {
            var action = (ClientErrorLogWriteAction)call.Action;
            Console.Error.WriteLine("client {0} {1}: {2}\n{3}", call.User.UserId, action.Errortype, action.ErrorMsg, action.StackTrace);
            return ResultType.OK;
        }
    }
}
