/*
 * Runs one game action as a coroutine. It waits its turn at a shared barrier, tries the action on
 * the client first, queues a URLLoader on NetworkBehaviour, and then applies the server's reply to
 * User and Farm state. InternalCoroutine drives the flow. LocalExecute and CheckServerResult set
 * Response, EventHandle applies the gains and spends a response reports, and ErrorHandle turns a
 * failed Result into a popup, a reconnect or a shop. The barrier, serializer and Clear belong to
 * the non-generic ActionHelper base and are shared by every instance, and
 * NetworkBehaviour.Instance.IsShowErrorPopup keeps error popups to one at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Melvator.Farm;
using Melvator.GameAction;
using Melvator.Log;
using Melvator.Network;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI.small;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UnityUtils;
using Melvator.Util;

namespace Melvator.Action
{
    /// <summary>
    /// Typed runner for one ActionBase. T is the type the server reply is decoded into, and
    /// Response holds the latest local or server result that every callback receives.
    /// </summary>
    public class ActionHelper<T> : ActionHelper where T : ResponseBase
    {
        /// <summary>
        /// Wraps a string-producing delegate so the text is built only when ToString is called, for
        /// example when a log formatter actually formats it.
        /// </summary>
        private class LazyToString
        {
            private Func<string> toString;

            public LazyToString(Func<string> toString)
            {
                this.toString = toString;
            }

            public override string ToString()
            {
                return toString();
            }
        }

        /// <summary>
        /// Callbacks saved by ErrorHandle on a network failure, so Retry can pass them to the
        /// restarted coroutine.
        /// </summary>
        private Func<T, bool> retrySuccessCallback;
        private Func<T, bool> retryErrorCallback;

        /// <summary>
        /// When true, the coroutine still runs during a reconnect, and a successful reply only
        /// updates the user schema instead of going through EventHandle.
        /// </summary>
        private bool isReconnectAction;
        /// <summary>
        /// When true, the action runs through ExecuteLocal and nothing is enqueued to the server.
        /// Events and callbacks fire straight after the local result.
        /// </summary>
        private bool forLocalExecution;

        public ActionBase Action { get; protected set; }

        public T Response { get; protected set; }

        /// <summary>
        /// Invoked with Response after each server reply has been checked and before success or
        /// error handling. In local-only mode it is invoked once with the local result.
        /// </summary>
        public Action<T> ServerCallback { get; set; }

        public ActionHelper(ActionBase action, bool isReconnectAction = false, bool forLocalExecution = false)
        {
            this.Action = action;
            this.isReconnectAction = isReconnectAction;
            this.forLocalExecution = forLocalExecution;
        }

        /// <summary>
        /// Host for the coroutines. When unset, NetworkBehaviour.Instance hosts them, and Unity
        /// stops them if the chosen host is destroyed or deactivated.
        /// </summary>
        private MonoBehaviour behaviour;

        /// <summary>
        /// Fluent setter that returns this, so a caller can chain StartCoroutine on the same
        /// helper.
        /// </summary>
        public ActionHelper<T> OnMonoBehaviour(MonoBehaviour behav)
        {
            behaviour = behav;

            return this;
        }

        private MonoBehaviour GetTargetMonoBehaviour()
        {
            if (behaviour != null)                            
                return behaviour;            

            return NetworkBehaviour.Instance;
        }

        /// <summary>
        /// Builds the iterator and starts it on the target host. With isRetry true, local execution
        /// is skipped and the loader goes straight to the server wait.
        /// </summary>
        public Coroutine StartCoroutine(Func<T, bool> successCallback = null, Func<T, bool> errorCallback = null, bool isRetry = false)
        {
            var coroutine = InternalCoroutine(successCallback, errorCallback, isRetry);

            return GetTargetMonoBehaviour().StartCoroutine(coroutine);
        }

        /// <summary>
        /// The steps run in a fixed order: barrier, local execution, enqueue, then one of two
        /// paths. On a retry or RunOnServer, the coroutine waits for the server before the success
        /// callback. Otherwise the success callback runs optimistically and the server wait
        /// follows. For example, a local OK calls successCallback and hides the indicator, then
        /// waits for the reply, and calls ErrorHandle if the server rejects it after the callback
        /// has already run.
        /// </summary>
        private IEnumerator InternalCoroutine(Func<T, bool> successCallback, Func<T, bool> errorCallback, bool isRetry)
        {
            // ClearConnection 이후 ActionHelper.Instance.Run()은 모두 return 처리
            if (!isReconnectAction &&
                Melvator.Farm.Farm.Instance.IsFarmInitiated &&
                Melvator.Farm.Farm.Instance.IsReconnecting)
            {
                // Reconnect actions are exempt so that the reconnect itself can still run while
                // the farm reports IsReconnecting.
                yield break;
            }

            // Created before the barrier but queued only after local execution succeeds, so a
            // failed local run never sends it.
            URLLoader<T> loader = new URLLoader<T>(Action);

            MonoBehaviour monobehaviour = GetTargetMonoBehaviour();

            // 배리어에 액션 도착, 만약 먼저 도착한 액션이 없다면 즉시 통과
            using (var acquireObject = ActionHelper.barrier.GetBarrierObject(Action))
            {
                // Both using blocks dispose at every exit of the iterator, including each yield
                // break, so the indicator and the barrier object are disposed even on cancel or
                // error.
                using (ScopedIndicator indicator = new ScopedIndicator())
                {
                    // Shows the indicator only if the action is still running after the latency
                    // delay. The success paths below stop it.
                    Coroutine latencyCoroutine = monobehaviour.StartCoroutine(ShowIndicatorOnLatency(indicator));

                    // Actions already pending in the serializer mean this one will queue behind
                    // them, so the indicator is shown at once.
                    if (ActionHelper.serializer.Count >= 1)
                    {
                        Debug.LogFormat("ShowIndicator: ActionHelper.serializer.Count == {0}.\nWaiting: {1}", 
                            ActionHelper.serializer.Count, Action.GetType().Name, ActionHelper.serializer.ToString());
                        indicator.Show();
                    }

                    // ShouldWait is true when an earlier action holds the barrier. The serializer
                    // runs that wait under this action's type name.
                    if (acquireObject.ShouldWait())
                    {
                        Debug.LogFormat("ShowIndicator: ActionHelper.serializer.Count == {0}.\nWaiting: {1}", 
                            ActionHelper.serializer.Count, Action.GetType().Name, ActionHelper.serializer.ToString());
                        indicator.Show();
                        // 배리어가 차기를 기다림
                        yield return ActionHelper.serializer.Serialize(acquireObject.WaitForAcquire(), Action.GetType().Name);
                    }
                    else
                    {
                        // 기다릴 필요 없이 즉시 통과
                        acquireObject.AcquireNow();
                    }

                    // An action cancelled while waiting at the barrier stops here without
                    // executing locally or sending anything.
                    if (acquireObject.Cancelled)
                    {
                        yield break;
                    }

                    // 재시도이면 서버에 보내서 결과값 받고, 바로 성공 에러 처리까지 하자.
                    bool waitToServer = false;
                    // A retry skips LocalExecute, so waitToServer stays false and isRetry alone
                    // leads to the server wait. A local result other than OK or RunOnServer goes
                    // to ErrorHandle without touching the network.
                    if (isRetry || LocalExecute(out waitToServer))
                    {
                        if (!forLocalExecution)
                        {
                            // Enqueued before the success callback, so the request is sent even
                            // when the client has already applied the action optimistically.
                            NetworkBehaviour.Instance.Enqueue(loader);
                        }
                    }
                    else
                    {
                        ErrorHandle(successCallback, errorCallback);
                        yield break;
                    }

                    // 로컬액션 실행 후 성공했으면 바로 성공 콜백 때리고 끝.

                    if (forLocalExecution)
                    {
                        // Local-only mode applies the local response's gains and spends here
                        // because no server reply will arrive.
                        EventHandle(Response);

                        if (ServerCallback != null)
                        {
                            ServerCallback(Response);
                        }

                        if (successCallback != null)
                        {
                            successCallback(Response);
                        }
                        monobehaviour.StopCoroutine(latencyCoroutine);
                        indicator.Hide();

                        yield break;
                    }
                    // 여기까지 왔으면, 바로 서버와 통신
                    if (isRetry || waitToServer)
                    {
                        // Retry or RunOnServer: nothing was applied from a local result, so the
                        // server reply decides success before any callback runs.
                        yield return NetworkBehaviour.Instance.WaitWithCoroutine(loader);
                        CheckServerResult(loader);
                        if (ServerCallback != null)
                        {
                            ServerCallback(Response);
                        }
                        // Each Enqueue above is matched by one Dequeue on every path that reaches
                        // a server wait, including this error path.
                        if (Response.IsError())
                        {
                            NetworkBehaviour.Instance.Dequeue();
                            ErrorHandle(successCallback, errorCallback);
                            yield break;
                        }
                    }
                    // Runs after a confirmed server reply, or optimistically right after a
                    // successful local run.
                    if (successCallback != null)
                    {
                        successCallback(Response);
                    }
                    monobehaviour.StopCoroutine(latencyCoroutine);
                    indicator.Hide();
                    // [PARAM]!isRetry && !waitToServer 
                    if (!isRetry && !waitToServer)
                    {
                        // Optimistic path. The reply arrives after the success callback, and a
                        // server error is handled afterwards without undoing what that callback
                        // did.
                        yield return NetworkBehaviour.Instance.WaitWithCoroutine(loader);
                        CheckServerResult(loader);
                        if (ServerCallback != null)
                        {
                            ServerCallback(Response);
                        }
                        NetworkBehaviour.Instance.Dequeue();
                        if (Response.IsError())
                        {
                            ErrorHandle(successCallback, errorCallback);
                            
                        }
                    }
                    else
                    {
                        // Success of a retry or RunOnServer dequeues here. Their error path and
                        // the optimistic path dequeue in the branches above.
                        NetworkBehaviour.Instance.Dequeue();
                    }
                }
            }
        }

        /// <summary>
        /// The delay is the first configured network timeout converted from milliseconds, so 3000
        /// becomes 3.0 seconds. The indicator then stays until the caller stops this coroutine or
        /// hides it.
        /// </summary>
        IEnumerator ShowIndicatorOnLatency(ScopedIndicator indicator)
        {
            var latencyWait = Define.NetworkReadWriteTimeoutsMillis[0] / 1000.0f;
            yield return new WaitForSeconds(latencyWait);
            indicator.Show();

            Debug.LogFormat("ShowIndicator: ActionHelper waited {0} for {1} seconds.",
                Action.GetType().Name, latencyWait);
        }

        /// <summary>
        /// Runs the action on the client, through ExecuteLocal in local-only mode. RunOnServer sets
        /// waitToServer and leaves Response unchanged for the server to fill, and any other result
        /// becomes Response. Returns true only for OK or RunOnServer.
        /// </summary>
        public bool LocalExecute(out bool waitToServer)
        {
            var result = (ResponseBase)null;

            if (forLocalExecution)
            {
                result = Action.ExecuteLocal();
            }
            else
            {
                result = Action.Execute();
            }

            waitToServer = (result.Result == ResultType.RunOnServer);
            if (!waitToServer)
            {
                // If the action returned a ResponseBase that is not a T, a blank T carrying only
                // the Result is created. Callbacks therefore always receive a T, but the local
                // result's other fields are dropped.
                Response = result as T;

                if (Response == null)
                {
                    Response = Activator.CreateInstance(typeof(T)) as T;
                    Response.Result = result.Result;
                }
            }

            return (result.Result == ResultType.OK || result.Result == ResultType.RunOnServer);
        }

        /// <summary>
        /// On success, takes the decoded reply and substitutes a blank T when decoding gave null.
        /// On failure, builds a blank T whose Result classifies the exception, so ErrorHandle can
        /// pick the matching popup.
        /// </summary>
        public void CheckServerResult(URLLoader<T> loader)
        {
            if (loader.IsSuccess)
            {
                this.Response = loader.response;
                if (Response == null)
                {
                    Response = Activator.CreateInstance(typeof(T)) as T;
                }

                // Reconnect replies only refresh the user schema. Their event gains and spends are
                // not applied.
                if (isReconnectAction)
                {
                    if (this.Response.UserSchema != null)
                    {
                        User.Instance.UpdateSchema(this.Response.UserSchema);
                    }
                }
                else
                {
                    EventHandle(Response);
                }
            }
            else
            {
                Response = Activator.CreateInstance(typeof(T)) as T;
                // Checked in this order: TimeoutException maps to NetworkTimeout,
                // System.Net.WebException to ServerException, and any other exception to
                // NetworkException. ErrorHandle offers Retry only for the first and last of these.
                if (loader.NetworkException is TimeoutException)
                {
                    Response.Result = ResultType.NetworkTimeout;
                }
                else if (loader.NetworkException is System.Net.WebException)
                {
                    Response.Result = ResultType.ServerException;
                }
                else
                {
                    Response.Result = ResultType.NetworkException;
                }
            }
        }
        /// <summary>
        /// Applies the state changes a response reports to User. When ClientVersion is at or below
        /// 11314, the flat event fields are read with fixed currency keys; otherwise the currency
        /// dictionaries are read. Both branches then process mission checks and finally the user
        /// schema.
        /// </summary>
        private void EventHandle(ResponseBase response)
        {
            if (Melvator.Farm.User.Instance.ClientVersion <= 11314)
            {
                if (response.Info != null)
                {
                    // 정보
                    Melvator.Farm.User.Instance.Info = response.Info;
                }

                // 경험치 혹은 레벨 변경
                if (response.EventEarnedExp > 0 || response.EventEarnedLevel > 0)
                {
                    Melvator.Farm.User.Instance.EventEarnExp(Action.GameObject, response.EventEarnedExp, response.EventEarnedLevel);
                }

                // 이벤트 게임머니 획득
                if (response.EventEarnedGameMoney > 0)
                {
                    // Older responses carry money and cash as flat amounts, so each amount is
                    // paired with a fixed currency key here.
                    Melvator.Farm.User.Instance.EventEarnCurrency(Action.GameObject, "10100000", response.EventEarnedGameMoney, true);
                }

                // 이벤트 게임머니 소모
                if (response.EventSpendGameMoney > 0)
                {
                    Melvator.Farm.User.Instance.EventSpendCurrency(Action.GameObject, "10100000", response.EventSpendGameMoney);
                }

                // 이벤트 코인 획득
                if (response.EventEarnedCash > 0)
                {
                    Melvator.Farm.User.Instance.EventEarnCurrency(Action.GameObject, "10200000", response.EventEarnedCash, true);
                }

                // 이벤트 코인 소모
                if (response.EventSpendCash > 0)
                {
                    Melvator.Farm.User.Instance.EventSpendCurrency(Action.GameObject, "10200000", response.EventSpendCash);
                }

                // 상점, 가챠, 아이템 사용 등으로 인해 직접적으로 획득한 아이템들 업데이트
                if (response.EarnItem != null)
                {
                    foreach (KeyValuePair<string, int> itemInfo in response.EarnItem)
                    {
                        // Entries with an empty key or a non-positive amount are skipped, as in
                        // every dictionary loop in this method.
                        if (string.IsNullOrEmpty(itemInfo.Key) || itemInfo.Value <= 0)
                        {
                            continue;
                        }

                        Melvator.Farm.User.Instance.EarnItem(itemInfo.Key, itemInfo.Value, true);
                    }
                }

                // 상점, 가챠, 아이템 사용 등으로 인해 직접적으로 소모한 아이템들 업데이트
                if (response.SpendItem != null)
                {
                    foreach (KeyValuePair<string, int> itemInfo in response.SpendItem)
                    {
                        if (string.IsNullOrEmpty(itemInfo.Key) || itemInfo.Value <= 0)
                        {
                            continue;
                        }

                        Melvator.Farm.User.Instance.SpendItem(itemInfo.Key, itemInfo.Value);
                    }
                }

                // 획득한 아이템 정보 처리
                if (response.EventEarnedItem != null)
                {
                    for (int i = 0; i < response.EventEarnedItem.Count; i++)
                    {
                        Melvator.Struct.DataInfo info = response.EventEarnedItem[i];
                        if (info != null)
                        {
                            // DataInfo entries are skipped when null, when DataId is empty, or
                            // when Count is exactly zero. A negative Count is passed on.
                            if (string.IsNullOrEmpty(info.DataId) || info.Count == 0)
                            {
                                continue;
                            }

                            Melvator.Farm.User.Instance.EventEarnItem(Action.GameObject, info.DataId, info.Count);
                        }
                    }
                }

                // 소모한 아이템 정보 처리
                if (response.EventSpendItem != null)
                {
                    for (int i = 0; i < response.EventSpendItem.Count; i++)
                    {
                        Melvator.Struct.DataInfo info = response.EventSpendItem[i];
                        if (info != null)
                        {
                            if (string.IsNullOrEmpty(info.DataId) || info.Count == 0)
                            {
                                continue;
                            }

                            Melvator.Farm.User.Instance.EventSpendItem(Action.GameObject, info.DataId, info.Count);
                        }
                    }
                }

                if (response.BoardQuestList != null)
                {
                    Melvator.Farm.User.Instance.BoardQuest = response.BoardQuestList;
                }
            }
            else
            {
                if (response.IncrExp > 0)
                {
                    Melvator.Farm.User.Instance.EarnExp(response.IncrExp);
                }

                if (response.EarnCurrency != null)
                {
                    foreach (var currency in response.EarnCurrency)
                    {
                        if (string.IsNullOrEmpty(currency.Key) || currency.Value <= 0)
                        {
                            continue;
                        }

                        // This one key goes through CashHelper instead of User: it is earned as
                        // ACHIEVEMENT here and spent as AD_REFRESH below.
                        if (currency.Key == "10200000")                        
                        {
                            Melvator.Util.CashHelper.GetHelper().EarnCash(Melvator.Farm.User.Instance.Context, currency.Value, Melvator.Util.CashHelper.FreeCashEarnType.ACHIEVEMENT);
                        }
                        else
                        {
                            Melvator.Farm.User.Instance.EarnCurrency(currency.Key, currency.Value, string.Empty);
                        }
                    }
                }

                if (response.SpendCurrency != null)
                {
                    foreach (var currency in response.SpendCurrency)
                    {
                        if (string.IsNullOrEmpty(currency.Key) || currency.Value <= 0)
                        {
                            continue;
                        }

                        if (currency.Key == "10200000")
                        {
                            Melvator.Util.CashHelper.GetHelper().SpendCash(Melvator.Farm.User.Instance.Context, currency.Value, Melvator.Util.CashHelper.CashSpendType.AD_REFRESH);
                        }
                        else
                        {
                            Melvator.Farm.User.Instance.SpendCurrency(currency.Key, currency.Value, string.Empty);
                        }
                    }
                }

                if (response.EarnItem != null)
                {
                    foreach (KeyValuePair<string, int> itemInfo in response.EarnItem)
                    {
                        if (string.IsNullOrEmpty(itemInfo.Key) || itemInfo.Value <= 0)
                        {
                            continue;
                        }

                        Melvator.Farm.User.Instance.EarnItem(itemInfo.Key, itemInfo.Value, true);
                    }
                }

                if (response.SpendItem != null)
                {
                    foreach (KeyValuePair<string, int> itemInfo in response.SpendItem)
                    {
                        if (string.IsNullOrEmpty(itemInfo.Key) || itemInfo.Value <= 0)
                        {
                            continue;
                        }

                        Melvator.Farm.User.Instance.SpendItem(itemInfo.Key, itemInfo.Value);
                    }
                }

                // 이벤트 성공 경험치 획득
                bool isFixed = true;
                // isFixed stays true only if this response earns no event exp, level, currency or
                // item, and the event currency spends below apply only then. For example, a reply
                // with one positive EventEarnCurrency entry plus an EventSpendCurrency entry
                // applies the earn and skips the spend.
                if (response.EventEarnedExp > 0 || response.EventEarnedLevel > 0)
                {
                    Melvator.Farm.User.Instance.EventEarnExp(Action.GameObject, response.EventEarnedExp, response.EventEarnedLevel);
                    isFixed = false;
                }

                // 이벤트 성공 재화 획득
                if (response.EventEarnCurrency != null)
                {
                    foreach (var currency in response.EventEarnCurrency)
                    {
                        if (string.IsNullOrEmpty(currency.Key) || currency.Value <= 0)
                        {
                            continue;
                        }

                        Melvator.Farm.User.Instance.EventEarnCurrency(Action.GameObject, currency.Key, currency.Value, true);
                        isFixed = false;
                    }
                }

                // 획득한 아이템 정보 처리
                if (response.EventEarnedItem != null)
                {
                    for (int i = 0; i < response.EventEarnedItem.Count; i++)
                    {
                        Melvator.Struct.DataInfo info = response.EventEarnedItem[i];
                        if (info != null)
                        {
                            if (string.IsNullOrEmpty(info.DataId) || info.Count == 0)
                            {
                                continue;
                            }

                            Melvator.Farm.User.Instance.EventEarnItem(Action.GameObject, info.DataId, info.Count);
                            isFixed = false;
                        }
                    }
                }

                // 이벤트 성공 재화 소비
                if (isFixed == true && response.EventSpendCurrency != null)
                {
                    foreach (var currency in response.EventSpendCurrency)
                    {
                        if (string.IsNullOrEmpty(currency.Key) || currency.Value <= 0)
                        {
                            continue;
                        }

                        Melvator.Farm.User.Instance.EventSpendCurrency(Action.GameObject, currency.Key, currency.Value);
                    }
                }

                // 소모한 아이템 정보 처리
                if (response.EventSpendItem != null)
                {
                    for (int i = 0; i < response.EventSpendItem.Count; i++)
                    {
                        Melvator.Struct.DataInfo info = response.EventSpendItem[i];
                        if (info != null)
                        {
                            if (string.IsNullOrEmpty(info.DataId) || info.Count == 0)
                            {
                                continue;
                            }

                            Melvator.Farm.User.Instance.EventSpendItem(Action.GameObject, info.DataId, info.Count);
                        }
                    }
                }
            }

            // Mission checks apply in both version branches, each entry passing its type,
            // parameter and count to CheckMission.
            if (response.CheckMissions != null)
            {
                foreach (MissionInfo info in response.CheckMissions)
                {
                    Melvator.Farm.User.Instance.CheckMission(info.Type, info.ParamId, info.Count);
                }
            }

            // 세션 정보
            if (response.UserSchema != null)
            {
                // The schema update runs last, after all the gains and spends above.
                Melvator.Farm.User.Instance.UpdateSchema(response.UserSchema);
            }
        }

        /// <summary>
        /// 기본적으로 오류 발생 시 예외처리를 진행하나 Func<T, bool> callback의 return 값이 true인경우 예외처리 하지 않습니다.
        /// </summary>
        public void ErrorHandle(Func<T, bool> successCallback, Func<T, bool> errorCallback)
        {
            bool isCallback = false;
            if (errorCallback != null)
            {
                isCallback = errorCallback(Response);
            }

            // 아직 콜백에 대한 처리가 완료되지 않았을 경우 
            if (!isCallback)
            {
                // While one error popup is up, later unhandled errors return here with no popup
                // and no recovery.
                if (NetworkBehaviour.Instance.IsShowErrorPopup)
                {
                    return;
                }

                // The localized title key is "ResultType." plus the enum name, and the detail
                // appends the negated numeric result. A Result whose value is -5 would display as
                // (Error : 5).
                string title = string.Format("ResultType.{0}", Response.Result);
                string text  = L.Get(title);

                string client_detail = string.Format("{0}\n(Error : {1})", L.Get(string.Format("{0}.Text", title)), -(int)Response.Result);

                // FullStorage, NeedSync and NotEnoughCash set no popup flag, so they never block a
                // later error popup.
                switch (Response.Result)
                {
                    case ResultType.ServerException:
                        NetworkBehaviour.Instance.IsShowErrorPopup = true;
                        ActionHelper.Clear();
                        CommonUI.Show(text, client_detail, null, new EventDelegate(Restart), true)
                            .SetText(string.Empty, L.Get("Btn.Restart"));
                        Melvator.Log.Logger.Instance.LogErrorFormat("ActionHelper", "ServerException {0}", Action.GetType().FullName);
                        break;
                    case ResultType.RunOnServer:
                        NetworkBehaviour.Instance.IsShowErrorPopup = true;
                        ActionHelper.Clear();
                        CommonUI.Show(text, client_detail);
                        Melvator.Log.Logger.Instance.LogErrorFormat("ActionHelper", "IsError {0} Check Server Override or IAsyncGameAction inheritance", Action.GetType().FullName);
                        break;
                    case ResultType.NetworkException:
                    case ResultType.NetworkTimeout:
                        NetworkBehaviour.Instance.IsShowErrorPopup = true;
                        ActionHelper.Clear();
                        // Saved so the Retry button can restart this helper with the same
                        // callbacks.
                        this.retrySuccessCallback = successCallback;
                        this.retryErrorCallback = errorCallback;
                        CommonUI.Show(text, client_detail, new EventDelegate(Retry), new EventDelegate(Restart), false)
                            .SetText(L.Get("Btn.Retry"), L.Get("Btn.Restart"));
                        Melvator.Log.Logger.Instance.LogErrorFormat("ActionHelper", "Network {0} {1}", Response.Result.ToString(), Action.GetType().FullName);
                        break;
                    case ResultType.UnderMaintenance:
                    case ResultType.ChangedToken:
                    case ResultType.UpdateMandatory:
                    case ResultType.ClientTypeDisabled:
                    case ResultType.InvalidRoute:
                        NetworkBehaviour.Instance.IsShowErrorPopup = true;
                        ActionHelper.Clear();
                        // These results show only the localized text, without the error number,
                        // and offer Quit as the only button.
                        client_detail = L.Get(string.Format("{0}.Text", title));
                        CommonUI.Show(text, client_detail, null, new EventDelegate(Quit), true).SetText(string.Empty, L.Get("Btn.Quit"));
                        break;
                    case ResultType.FullStorage:
                        // Storage expansion opens only if that alert is not already open, and
                        // other UI is closed first.
                        if (!UIManager.Instance.IsOpened<AlertStorageExpandUI>())
                        {
                            UIManager.Instance.CloseAll();
                            CommonHelper.ShowStorageExpansion(Response.CapacityFullWarehouseId);
                        }
                        break;
                    case ResultType.NeedSync:
                        // Starts a reconnect. While it runs and the farm is initiated, new
                        // non-reconnect actions return at the start of InternalCoroutine.
                        Melvator.Farm.Farm.Instance.Reconnect();
                        break;
                    case ResultType.NotEnoughCash:
                        UIManager.Instance.CloseAll();
                        CashShopUI.OpenCashShop(label: "action_helper");
                        break;
                    case ResultType.NotEnoughGachaTicket:
                        // NotEnoughCash 대신 NotEnoughGachaTicket 이지만
                        // 뽑기권 상점 및 획득 루트에 대한 논의가 끝나지 않아 Cash처럼 샵 오픈 하지 않음
                        NetworkBehaviour.Instance.IsShowErrorPopup = true;
                        CommonUI.Show(text, L.Get("ResultType.NotEnoughGachaTicket.Text"));
                        break;
                    case ResultType.NGWord:
                        NetworkBehaviour.Instance.IsShowErrorPopup = true;
                        CommonUI.ShowOnlyPositive(text, L.Get("ResultType.NGWord.Text"), null).SetText(L.Get("Btn.NGWord"), string.Empty);
                        break;
                    default:
                        NetworkBehaviour.Instance.IsShowErrorPopup = true;
                        CommonUI.Show(text, client_detail);
                        Debug.LogErrorFormat("ActionHelper IsError {0} Response.Result: {1} ", Action.GetType().FullName, Response.Result.ToString());
                        break;
                }
            }
        }

        /// <summary>
        /// 오류 발생 시 해당 액션을 다시 보냅니다.
        /// </summary>
        private void Retry()
        {
            // Clears the popup flag before restarting, so a new failure can show its own popup.
            // isRetry true sends the loader straight to the server.
            NetworkBehaviour.Instance.IsShowErrorPopup = false;
            StartCoroutine(retrySuccessCallback, retryErrorCallback, true);
        }

        /// <summary>
        /// 오류 발생 시 게임을 재시작합니다.
        /// </summary>
        private void Restart()
        {
            // Marks the farm as not loaded and unloads all assets before Logout.
            NetworkBehaviour.Instance.IsShowErrorPopup = false;
            Melvator.Farm.Farm.Instance.IsFirstFarmLoaded = false;
            AssetLoader.Instance.UnloadAllSync(true);
            Melvator.Farm.User.Instance.Logout();
        }

        private void Quit()
        {
            Application.Quit();
        }

        /// <summary>
        /// Queues the request with no barrier, no local execution, no callbacks and no Dequeue. The
        /// reply is never checked here.
        /// </summary>
        public void Run()
        {
            URLLoader<T> loader = new URLLoader<T>(Action);
            NetworkBehaviour.Instance.Enqueue(loader);
        }
    }
}
