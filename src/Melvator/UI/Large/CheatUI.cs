/*
 * A debug panel whose buttons mostly send a CheatAction to the server through ActionHelper and
 * then repeat the effect on the local user data. Each button handler starts a coroutine. DoCheat
 * shows the loading indicator, runs the request and hides the indicator whether it succeeds or
 * fails; on success it passes the cheat type to ProcessCheatCommand for the client-side follow-up.
 * Account deactivation and full level use their own coroutines, which take different steps on
 * success. Some buttons act only locally: they toggle the profiler overlay or the tile sync test
 * flag, open other panels, or start the native review dialog.
 */
using UnityEngine;
using System;
using System.Collections;

using Melvator.UI.Screen;
using Melvator.UI.small;
using Melvator.Util;
using Melvator.Social;
using Melvator.Action;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Response;
using Melvator.Tutorial;
using System.Collections.Generic;
using Melvator.GameAction.Debug;

namespace Melvator.UI.Large
{
public class CheatUI : UIBase
{
    public UILabel UidLabel;
    public UILabel VersionInfoLabel;
    public UILabel timeLabel;
    public UILabel TerrainSyncCheatLabel;

    // Use this for initialization
    IEnumerator Start()
    {
        // Start returns IEnumerator, so Unity runs it as a coroutine. The user id and version
        // labels are filled once, and the loop below then keeps running.
        UidLabel.text = Farm.User.Instance.UserId;

        string displayUrl = Define.GameServerURL;


        // The first line of the version label shows the deploy target and the version. The game
        // server host goes on a second line.
        VersionInfoLabel.text = string.Format("{0} {1} \nhost:{2}"
                                               , Version.DeployTarget
                                               , Version.StringVersion()
                                               , displayUrl);

        // If there is no clock label, the coroutine ends here. Otherwise the loop never exits by
        // itself and rewrites the time every second until Unity stops the coroutine, for example
        // when this object is destroyed or disabled.
        if (null == timeLabel)
        {
            yield break;
        }
        while (true)
        {
            timeLabel.text = Timer.LocalNow().ToString("yyyy/MM/dd HH:mm:ss");
            yield return new WaitForSeconds(1);
        }
    }

    public void OnClose()
    {
        UIManager.Instance.Close(this);
    }

    public void OnResetUser()
    {
        // Deactivate is handed to the dialog as its callback. The deactivation request starts from
        // that callback, not from this button.
        CommonUI.Show("DeactivateAccount", "Confirm", new EventDelegate(Deactivate));
    }

    void Deactivate()
    {
        StartCoroutine(Deactivating());
    }

    public void OnLogout()
    {
        
        // Social ids are cleared before the user logs out.
        SocialPlugin.ClearSocialUidAll();
        Farm.User.Instance.Logout();
    }

    public void OnReconnect()
    {
        Farm.Farm.Instance.Reconnect();
    }

    public void OnFullLevel()
    {
        StartCoroutine(OnFullLevelCoroutine());
    }

    public void OnLevelUp()
    {
        StartCoroutine(DoCheat(CheatAction.CheatType.LEVELUP));
    }

    public void OnLevel10Up()
    {
        StartCoroutine(DoCheat(CheatAction.CheatType.LEVELUP_10));
    }

    public void OnResetMelvatorHouse()
    {
        StartCoroutine(DoCheat(CheatAction.CheatType.RESET_QLTONHOUSE));
        // The local Melvator house storage is emptied right away. It does not wait for the server
        // to answer the request started on the line above.
        Farm.User.Instance.Warehouse[Define.MelvatorHouseId].Storage.Clear();
    }

    public void OnResetWareHouse()
    {
        StartCoroutine(DoCheat(CheatAction.CheatType.RESET_WAREHOUSE));
        // The storage is cleared locally as soon as the request starts, not after the server
        // answers.
        Farm.User.Instance.Warehouse[Define.StorageId].Storage.Clear();
    }

    public void OnResetBoardQuest()
    {
        StartCoroutine(DoCheat(CheatAction.CheatType.RESET_BOARDQUEST));
    }

    public void OnCash1000()
    {
        StartCoroutine(DoCheat(CheatAction.CheatType.Cash_1000));
    }

    public void OnGameMoney10000()
    {
        StartCoroutine(DoCheat(CheatAction.CheatType.GameMoney_10000));
    }

    public void OnMelvatorPoint100()
    {
        StartCoroutine(DoCheat(CheatAction.CheatType.MelvatorPoint_100));
    }

    public void OnMelvatorPoint2_100()
    {
        StartCoroutine(DoCheat(CheatAction.CheatType.MelvatorPoint2_100));
    }

    public void OnMelvatorPoint3_100()
    {
        StartCoroutine(DoCheat(CheatAction.CheatType.MelvatorPoint3_100));
    }

    public void OnMelvatorPoint4_100()
    {
        StartCoroutine(DoCheat(CheatAction.CheatType.MelvatorPoint4_100));
    }

    public void OnSlotTicket10()
    {
        StartCoroutine(DoCheat(CheatAction.CheatType.SlotTicket_10));
    }

    public void OnGachaTicket10()
    {
        StartCoroutine(DoCheat(CheatAction.CheatType.GachaTicket_10));
    }

    public void OnGiftCoin1000()
    {
        StartCoroutine(DoCheat(CheatAction.CheatType.GiftCoin_1000));
    }

    public void OnOffProFiler()
    {
        // If no profiler exists yet, Instance creates one with IsUsing true, so the first press
        // turns the overlay off.
        ProfilerView.Instance.IsUsing = !ProfilerView.Instance.IsUsing;
    }

    public void On10Minutes()
    {
        StartCoroutine(DoCheat(CheatAction.CheatType.ReduceTime_10Min));
    }

    public void On60Minutes()
    {
        StartCoroutine(DoCheat(CheatAction.CheatType.ReduceTime_60Min));
    }

    public void On24Hours()
    {
        StartCoroutine(DoCheat(CheatAction.CheatType.ReduceTime_24Hour));
    }

    public void OnPowerExp()
    {
        StartCoroutine(DoCheat(CheatAction.CheatType.PowerExp));
    }

    public void OnDecoIcon()
    {
        UIManager.Instance.Open<TestIconUI>();
    }

    public void OnLanguage()
    {
        UIManager.Instance.Open<OptionLanguageUI>();
        // The language panel opens first, and then this cheat panel closes.
        OnClose();
    }

    public void ClearMainQuest()
    {
        StartCoroutine(DoCheat(CheatAction.CheatType.ClearMainQuest));
    }

    public void ClearMain2Quest()
    {
        StartCoroutine(DoCheat(CheatAction.CheatType.ClearMain2Quest));
    }

    public void ClearSocialQuest()
    {
        StartCoroutine(DoCheat(CheatAction.CheatType.ClearSocialQuest));
    }

    public void PassOneDay()
    {
        // Both login keys for the user's last refreshed day are set to 0 before the request. For
        // user id u and day d, the keys are u.LoginMonthly.d and u.LoginWeekly.d.
        PlayerPrefs.SetInt(string.Format("{0}.LoginMonthly.{1}"
                                         , Farm.User.Instance.UserId, Farm.User.Instance.LastRefreshedDay)
                                         , 0);
        PlayerPrefs.SetInt(string.Format("{0}.LoginWeekly.{1}"
                                         , Farm.User.Instance.UserId, Farm.User.Instance.LastRefreshedDay)
                                         , 0);
        StartCoroutine(DoCheat(CheatAction.CheatType.PassOneDay));
    }

    public void OnRefreshDaily()
    {
        StartCoroutine(DoCheat(CheatAction.CheatType.RefreshDaily));
    }

    public void OnEventNewYear()
    {
        StartCoroutine(DoCheat(CheatAction.CheatType.EventNewYear));
    }

    public void OnAdvFull()
    {
        StartCoroutine(DoCheat(CheatAction.CheatType.AdvFull));
    }

    public void Basket1Full()
    {
        StartCoroutine(DoCheat(CheatAction.CheatType.Basket1Full));
    }

    public void Basket2Full()
    {
        StartCoroutine(DoCheat(CheatAction.CheatType.Basket2Full));
    }

    public void Basket3Full()
    {
        StartCoroutine(DoCheat(CheatAction.CheatType.Basket3Full));
    }

    public void AllItem10()
    {
        StartCoroutine(DoCheat(CheatAction.CheatType.AllItem10));
    }

    public void OnAppReview()
    {
        // The title and text are localized strings and the store URLs come from SystemOption.
        // AppReviewCallback receives the dialog result.
        MobileNativeRateUs rateUs = new MobileNativeRateUs(L.Get("Title.Review", true), L.Get("Text.Review", true));
        rateUs.SetAppleId(SystemOption.AppStoreURL);
        rateUs.SetAndroidAppUrl(SystemOption.AndroidMarketURL);
        rateUs.OnComplete += AppReviewCallback;
        rateUs.Start();
    }

    void AppReviewCallback(MNDialogResult result)
    {
        // The result is shown in an alert as the name of its enum value.
        UIManager.Instance.Open<AlertUI>().Show(result.ToString());
    }

    IEnumerator Deactivating()
    {
        UIManager.Instance.ShowIndicator();
        // DeactivateWithoutBlock is sent like the other cheats. On success, though, it calls
        // DeactivateAccount instead of ProcessCheatCommand.
        var helper = new ActionHelper<ResponseBase>(new CheatAction(Farm.User.Instance.Context, CheatAction.CheatType.DeactivateWithoutBlock, null) { GameObject = gameObject }, 
                                                      false,
                                                      false);
        yield return helper.StartCoroutine(
            response => 
        {
            UIManager.Instance.HideIndicator();
            Farm.User.Instance.DeactivateAccount();
            return true;
        },
            response => 
         {
            UIManager.Instance.HideIndicator();
            return false;
        },
            false);
    }

    IEnumerator OnFullLevelCoroutine()
    {
        UIManager.Instance.ShowIndicator();
        var helper = new ActionHelper<ResponseBase>(new SetFullLevelAction(Farm.User.Instance.Context) { GameObject = gameObject }, false, false);
        yield return helper.StartCoroutine(
            response =>
            {
                // After the server sets full level, every tutorial is cleared and the farm
                // reconnects.
                Tutorial.Tutorial.Instance.ClearAll();
                UIManager.Instance.HideIndicator();
                Farm.Farm.Instance.Reconnect();
                return true;
            },
            response =>
            {
                UIManager.Instance.HideIndicator();
                // Unlike DoCheat, this failure path shows a "Try Again!" alert and returns true.
                var alert = UIManager.Instance.Open<AlertUI>();
                if (alert != null)
                {
                    alert.Show("Try Again!");
                }
                return true;
            },
            false);
    }

    public void StartTileSyncTest()
    {
        StaticObjects.Instance.TerrainSyncTest = !StaticObjects.Instance.TerrainSyncTest;
        if (TerrainSyncCheatLabel != null)
        {
            // After the flip, the label names what the next press will do. It offers start when
            // the test has just been turned off and stop when it has just been turned on.
            if (! StaticObjects.Instance.TerrainSyncTest)
            {
                TerrainSyncCheatLabel.text = L.Get("Cheat.StartTileCheck", true);
            }
            else
            {
                TerrainSyncCheatLabel.text = L.Get("Cheat.StopTileCheck", true);
            }
        }
    }

    public IEnumerator DoCheat(CheatAction.CheatType cheatType)
    {
        // This is the shared request path for the cheat buttons. The indicator is hidden in both
        // callbacks, and ProcessCheatCommand runs only in the success callback, so local changes
        // happen only after the server accepts the cheat.
        UIManager.Instance.ShowIndicator();
        var helper = new ActionHelper<ResponseBase>(new CheatAction(Farm.User.Instance.Context, cheatType, null) { GameObject = gameObject }, false, false);
        yield return helper.StartCoroutine(
            response => 
        {
            UIManager.Instance.HideIndicator();
            ProcessCheatCommand(cheatType);
            return true;
        },
            response => 
            {
                UIManager.Instance.HideIndicator();
                return false;
           },
            false);
    }

    void ProcessCheatCommand(CheatAction.CheatType cheatType)
    {
        // This runs after the server accepts a cheat and updates the client to match. Types
        // without a case here, such as PowerExp, AdvFull and the basket cheats, have no local
        // step.
        switch (cheatType)
        {
            //Do Nothing
            case CheatAction.CheatType.LEVELUP:
            case CheatAction.CheatType.LEVELUP_10:
            case CheatAction.CheatType.RESET_QLTONHOUSE:
            case CheatAction.CheatType.RESET_WAREHOUSE:
            case CheatAction.CheatType.RESET_BOARDQUEST:
                break;
            // Each currency cheat credits locally the amount in its type name, under its own
            // currency id. For example, Cash_1000 adds 1000 and SlotTicket_10 adds 10.
            case CheatAction.CheatType.Cash_1000:
                Farm.User.Instance.EventEarnCurrency(gameObject, "10200000", 1000, true);
                break;
            case CheatAction.CheatType.GameMoney_10000:
                Farm.User.Instance.EventEarnCurrency(gameObject, "10100000", 10000, true);
                break;
            case CheatAction.CheatType.MelvatorPoint_100:
                Farm.User.Instance.EventEarnCurrency(gameObject, "10700000", 100, true);
                break;
            case CheatAction.CheatType.MelvatorPoint2_100:
                Farm.User.Instance.EventEarnCurrency(gameObject, "10700010", 100, true);
                break;
            case CheatAction.CheatType.MelvatorPoint3_100:
                Farm.User.Instance.EventEarnCurrency(gameObject, "10700020", 100, true);
                break;
            case CheatAction.CheatType.MelvatorPoint4_100:
                Farm.User.Instance.EventEarnCurrency(gameObject, "10700030", 100, true);
                break;
            case CheatAction.CheatType.SlotTicket_10:
                Farm.User.Instance.EventEarnCurrency(gameObject, "10600000", 10, true);
                break;
            case CheatAction.CheatType.GachaTicket_10:
                Farm.User.Instance.EventEarnCurrency(gameObject, "10400000", 10, true);
                break;
            case CheatAction.CheatType.GiftCoin_1000:
                Farm.User.Instance.EventEarnCurrency(gameObject, "10500000", 1000, true);
                break;
            // Time cheats and PassOneDay need no local step here.
            case CheatAction.CheatType.ReduceTime_10Min:
            case CheatAction.CheatType.ReduceTime_60Min:
            case CheatAction.CheatType.ReduceTime_24Hour:
            case CheatAction.CheatType.PassOneDay:
                break;
            case CheatAction.CheatType.ClearMainQuest:
            case CheatAction.CheatType.ClearMain2Quest:
            case CheatAction.CheatType.ClearSocialQuest:
                // The quest list is refreshed after any of the three quest-clear cheats.
                FarmUI.Instance.questList.UpdateQuest();
                break;
            case CheatAction.CheatType.RefreshDaily:
                // A daily refresh ends by logging the user out.
                Farm.User.Instance.Logout();
                break;
            case CheatAction.CheatType.EventNewYear:
                UIManager.Instance.Open<AlertUI>().Show("You've got\n'HAPPY NEW YEAR'");
                break;
            case CheatAction.CheatType.AllItem10:
                // Only items whose UnlockLevel is at most the user's level get 10 each. At level
                // 5, an item that unlocks at 5 is included and one that unlocks at 6 is skipped.
                List<ItemData> arrItemData = ConstData.Instance.Item.FindAll(x => ((int)Farm.User.Instance.Info.Level >= x.UnlockLevel));
                foreach (ItemData data in arrItemData)
                {
                    Farm.User.Instance.EventEarnItem(gameObject, data.Id, 10);
                }
                break;
        }
    }
}
}
