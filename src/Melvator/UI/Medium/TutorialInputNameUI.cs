/*
 * Collects the player's display name during the tutorial and submits it to the server with a
 * snapshot of the tutorial farm. Start sets the current name as default text and reads the
 * character limit. OnChange cleans every edit and updates the length counter. Ok trims the input,
 * picks the name, gathers facility positions and production times, then starts the submit action.
 * ResponseOk handles the server reply. The newname field carries the chosen name from Ok to
 * ResponseOk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Melvator.Action;
using Melvator.GameAction.User;
using Melvator.Types;
using Melvator.Farm;
using Melvator.Data;

namespace Melvator.UI.Medium
{
public class TutorialInputNameUI : UIBase 
{
    public UIInput input;
    public UILabel labelLength;
    public UILabel labelError;
    
    /// <summary>
    /// Set in Ok and read by ResponseOk on success; it may be the default text rather than what was
    /// typed.
    /// </summary>
    string newname;
    
    public void Ok()
    {
        input.value = input.value.Trim();
        // Whitespace-only input trims to empty and falls back to defaultText, which Start set to
        // the current name, so "   " submits the existing name unchanged.
        newname = string.IsNullOrEmpty(input.value) ? input.defaultText : input.value;
        if (string.IsNullOrEmpty(newname))
        {
            labelError.gameObject.SetActive(true);
            input.value = string.Empty;
        }
        else
        {
            Facility feedMill = null;
            Facility oven = null;
            List<Facility> fields = new List<Facility>();
            List<string> chickenList = new List<string>();
            // Only the last feed mill and oven seen are kept, while every chicken key and every
            // field is collected.
            foreach (KeyValuePair<string, Facility> pair in Farm.Farm.Instance.Terrain.Facilities)
            {
                if (pair.Value.DataId == Define.FeedFactoryId)
                {
                    feedMill = pair.Value;
                }
                else if (pair.Value.DataId == Define.ChickenId)
                {
                    chickenList.Add(pair.Key);
                }
                else if (pair.Value.DataId == Define.OvenId)
                {
                    oven = pair.Value;
                }
                else if (pair.Value.DataId == Define.FieldId)
                {
                    fields.Add(pair.Value);
                }
            }

            // Fields are sorted newest first by CreateAt, and indexes 0 to 2 expect at least three
            // fields; Ok also expects a feed mill and an oven to be present.
            var sortFields = fields.OrderByDescending(x => (x.Model.CreateAt)).ToList();
            // The row, column and ObjectId lists are parallel, so index i in each describes the
            // same field.
            List<int> fieldsRow = new List<int>()
            {
                sortFields[0].Row,
                sortFields[1].Row,
                sortFields[2].Row,
            };
            List<int> fieldsCol = new List<int>()
            {
                sortFields[0].Col,
                sortFields[1].Col,
                sortFields[2].Col,
            };
            List<string> fieldsObjectId = new List<string>()
            {
                sortFields[0].ObjectId,
                sortFields[1].ObjectId,
                sortFields[2].ObjectId,
            };

            // The corn time comes from the newest field only, and the feed and bread times come
            // from the first entry of each ProducingFactoryAt.
            var data = new UserNameSubmitAction.TutorialSyncInfo()
            {
                feedMillObjectId = feedMill.ObjectId,
                feedMillRow = feedMill.Model.Row,
                feedMillCol = feedMill.Model.Col,
                chickenFeedProducingAt = feedMill.Model.ProducingFactoryAt[0],
                chickenObjectIds = chickenList,
                fieldsObjectId = fieldsObjectId,
                fieldsRow = fieldsRow,
                fieldsCol = fieldsCol,
                cornProducingAt = sortFields[0].Model.ProducingAt,
                ovenObjectId = oven.ObjectId,
                ovenRow = oven.Row,
                ovenCol = oven.Col,
                breadProducingAt = oven.Model.ProducingFactoryAt[0],
            };

            UIManager.Instance.ShowIndicator();
            var helper = new ActionHelper<Response.ResponseBase>(new UserNameSubmitAction(User.Instance.Context, newname, data) { GameObject = gameObject });
            // The same method is passed for both callbacks, so ResponseOk receives successful and
            // failed responses alike.
            helper.StartCoroutine(this.ResponseOk, this.ResponseOk);
        }
    }
    
    /// <summary>
    /// Left empty, so the back button has no effect on this screen.
    /// </summary>
    public override void OnBackBtn()
    {
    }
    
    /// <summary>
    /// Returns true when the response was handled here and false for any error other than a
    /// duplicate name or a missing user.
    /// </summary>
    public bool ResponseOk(Response.ResponseBase response)
    {
        UIManager.Instance.HideIndicator();
        
        if (response.IsError())
        {
            if (response.Result == ResultType.DuplicateName)
            {
                labelError.gameObject.SetActive(true);
                labelError.text = L.Get("ResultType.DuplicateName.Text");
                return true;
            }
            else if (response.Result == ResultType.NotExistsUser)
            {
                var body = string.Format("ResultType.{0}", response.Result.ToString());
                var error  = L.Get(body);
                // The result code is shown negated, so a result value of 5 would appear as "(Error
                // : -5)".
                var message = string.Format("{0}\n(Error : {1})", L.Get(string.Format("{0}.Text", body)), -(int)response.Result);
                
                Action.ActionHelper.Clear();
                UI.small.CommonUI.Show(error, message, null, new EventDelegate(Restart), true).SetText(string.Empty, L.Get("Btn.Restart")); 
                
                return true;
            }
            return false;
        }
        
        // The name is stored locally only after the server accepts it.
        User.Instance.Info.Name = newname;
        Screen.FarmUI.Instance.userState.RefreshName();
        
        UIManager.Instance.Close(this, string.Empty);
        return true;
    }
    
    void Restart()
    {
        // Clears the first-farm flag and unloads all assets before logging out.
        Farm.Farm.Instance.IsFirstFarmLoaded = false;
        AssetLoader.Instance.UnloadAllSync(true);
        User.Instance.Logout();
    }
    
    public void OnChange()
    {
        // Line breaks and emoji are stripped before counting, so "ab\n" shows as "2/10" with a
        // limit of 10.
        input.value = input.value.Replace("\n", string.Empty);
        input.value = StringHelper.RemoveEmoji(input.value);
        labelLength.text = string.Format("{0}/{1}", input.value.Length, input.characterLimit);
        // Any edit hides a previous empty-name or duplicate-name error.
        labelError.gameObject.SetActive(false);
    }
    
	void Start () 
    {
        input.defaultText = User.Instance.Info.Name;
        labelError.gameObject.SetActive(false);

        SettingData data;
        // Falls back to 10 when the PlayerNameMax setting is absent; int.Parse throws if the value
        // isn't numeric.
        int maxLength = 10;
        if (ConstData.Instance.Setting.TryGetValue("PlayerNameMax", out data))
        {
            maxLength = int.Parse(data.Value);
        }
        input.characterLimit = maxLength;
        // The counter starts from the length of the default name, since the input is still empty.
        labelLength.text = string.Format("{0}/{1}", input.defaultText.Length, maxLength);
    }
}
}
