/*
 * A static hub of game notifications. Each event is paired with an On... method that snapshots the
 * subscriber list and, when it is not null, calls every handler synchronously on the caller's
 * thread, passing sender and args through unchanged; with no subscribers nothing happens. Because
 * the events are static, any code can subscribe or raise, and a subscription lasts until it is
 * removed. Argument types are shared: ItemEventArgs, CurrencyEventArgs, FacilityEventArgs,
 * QuestEventArgs and CommonEventArgs each serve more than one event.
 */
namespace Melvator.GameEvent
{
    /// <summary>
    /// Holds no instance state; the only state is the static invocation lists, which keep
    /// references to subscriber objects, and so keep them alive, until they unsubscribe.
    /// </summary>
    public static class GameEvent
    {
        #region Exp

        /// <summary>
        /// イベントHandler.
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント</param>
        public delegate void GameEventHandler<TEventArgs>(object sender, TEventArgs e);

        /// <summary>
        /// Expイベントハンドラ
        /// </summary>
        public static event GameEventHandler<ExpEventArgs> Exp;

        /// <summary>
        /// Exp加算時.
        /// </summary>
        /// <param name="sender">送信者.</param>
        /// <param name="e">Expイベント引数.</param>
        public static void OnExp(object sender, ExpEventArgs e)
        {
            // Copying the event field into a local snapshots the invocation list; since delegates
            // are immutable, an unsubscribe on another thread after this line cannot make the call
            // below see null.
            var handler = GameEvent.Exp;
            // A null list means no subscribers, so raising with nobody listening does nothing and
            // throws nothing.
            if (handler != null)
            {
                // The multicast call runs each subscriber in subscription order; if one throws,
                // later ones are skipped and the exception reaches the caller of OnExp.
                handler(sender, e);
            }
        }

        #endregion

        #region Level

        /// <summary>
        /// イベントハンドラ
        /// </summary>
        public static event GameEventHandler<LevelEventArgs> Level;

        /// <summary>
        /// レベルアップ時（Level参照変更時).
        /// </summary>
        /// <param name="e">Levelイベント引数.</param>
        public static void OnLevel(LevelEventArgs e)
        {
            var handler = GameEvent.Level;
            if (handler != null)
            {
                // Unlike the other raisers, OnLevel takes no sender and always passes null, so
                // Level handlers cannot tell who raised it.
                handler(null, e);
            }
        }

        #endregion

        #region Quest
        /// <summary>
        /// Questイベントハンドラ
        /// </summary>
        public static event GameEventHandler<AddBoardQuestEventArgs> AddBoardQuest;

        /// <summary>
        /// レベルアップでクエストボード追加
        /// </summary>
        /// <param name="sender">送信者.</param>
        /// <param name="e">クエストボードのイベント引数.</param>
        public static void OnLevelupAddQuest(object sender, AddBoardQuestEventArgs e)
        {
            // The event is AddBoardQuest but its raiser is OnLevelupAddQuest, so the places that
            // raise it are found under that name.
            var handler = GameEvent.AddBoardQuest;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Questイベントハンドラ
        /// </summary>
        public static event GameEventHandler<BoardQuestVisibleArgs> BoardQuestVisible;

        /// <summary>
        /// クエストボード表示切替
        /// </summary>
        /// <param name="sender">送信者.</param>
        /// <param name="e">クエストボードのイベント引数.</param>
        public static void OnBoardQuestVisible(object sender, BoardQuestVisibleArgs e)
        {
            var handler = GameEvent.BoardQuestVisible;
            if (handler != null)
            {
                // Sender and args are forwarded unchanged; handlers receive the very object the
                // caller built.
                handler(sender, e);
            }
        }

        #endregion

        #region Currency

        /// <summary>
        /// 素材入手イベントハンドラ
        /// </summary>
        public static event GameEventHandler<ItemEventArgs> ItemEarn;

        /// <summary>
        /// 素材入手時.
        /// </summary>
        /// <param name="sender">送信者.</param>
        /// <param name="e">素材入手イベント引数.</param>
        public static void OnItemEarn(object sender, ItemEventArgs e)
        {
            var handler = GameEvent.ItemEarn;
            if (handler != null)
            {
                // ItemEarn and ItemSpend both carry ItemEventArgs, so one handler method with that
                // signature can be attached to either.
                handler(sender, e);
            }
        }

        /// <summary>
        /// 素材消費イベントハンドラ
        /// </summary>
        public static event GameEventHandler<ItemEventArgs> ItemSpend;

        /// <summary>
        /// 素材消費時.
        /// </summary>
        /// <param name="sender">送信者.</param>
        /// <param name="e">素材消費イベント引数.</param>
        public static void OnItemSpend(object sender, ItemEventArgs e)
        {
            var handler = GameEvent.ItemSpend;
            if (handler != null)
            {
                // A throwing ItemSpend subscriber propagates into whatever code raised the spend,
                // after the spend itself has been applied by that code.
                handler(sender, e);
            }
        }

        /// <summary>
        /// 通貨入手イベントハンドラ
        /// </summary>
        public static event GameEventHandler<CurrencyEventArgs> CurrencyEarn;

        /// <summary>
        /// 通貨入手時.
        /// </summary>
        /// <param name="sender">送信者.</param>
        /// <param name="e">通貨入手イベント引数.</param>
        public static void OnCurrencyEarn(object sender, CurrencyEventArgs e)
        {
            var handler = GameEvent.CurrencyEarn;
            if (handler != null)
            {
                // CurrencyEarn shares CurrencyEventArgs with CurrencySpend; a handler attached to
                // both tells them apart only by which event it was attached to.
                handler(sender, e);
            }
        }

        /// <summary>
        /// 通貨消費イベントハンドラ
        /// </summary>
        public static event GameEventHandler<CurrencyEventArgs> CurrencySpend;

        /// <summary>
        /// 通貨消費時.
        /// </summary>
        /// <param name="sender">送信者.</param>
        /// <param name="e">通貨消費イベント引数.</param>
        public static void OnCurrencySpend(object sender, CurrencyEventArgs e)
        {
            var handler = GameEvent.CurrencySpend;
            if (handler != null)
            {
                // Handlers run before OnCurrencySpend returns, so they see game state exactly as
                // the caller left it at the moment of raising.
                handler(sender, e);
            }
        }

        #endregion

        #region Facility

        /// <summary>
        /// Facility準備イベントハンドラ
        /// </summary>
        public static event GameEventHandler<FacilityEventArgs> FacilityAdded;

        /// <summary>
        /// Facility準備時.
        /// </summary>
        /// <param name="sender">送信者.</param>
        /// <param name="e">Facility準備イベント引数.</param>
        public static void OnFacilityAdded(object sender, FacilityEventArgs e)
        {
            var handler = GameEvent.FacilityAdded;
            if (handler != null)
            {
                // FacilityAdded, FacilityRemoved, FacilityGather and FacilityRest all pass
                // FacilityEventArgs; FacilityUpgrade alone uses FacilityUpgradeEventArgs.
                handler(sender, e);
            }
        }

        /// <summary>
        /// Facility開放イベントハンドラ
        /// </summary>
        public static event GameEventHandler<FacilityEventArgs> FacilityRemoved;

        /// <summary>
        /// Facility開放時.
        /// </summary>
        /// <param name="sender">送信者.</param>
        /// <param name="e">Facility開放イベント引数.</param>
        public static void OnFacilityRemoved(object sender, FacilityEventArgs e)
        {
            var handler = GameEvent.FacilityRemoved;
            if (handler != null)
            {
                // Raising FacilityRemoved with no subscribers is a silent no-op, the same as every
                // other raiser here.
                handler(sender, e);
            }
        }

        /// <summary>
        /// Facility強化開始イベントハンドラ
        /// </summary>
        public static event GameEventHandler<FacilityUpgradeEventArgs> FacilityUpgrade;

        /// <summary>
        /// Facility強化開始時.
        /// </summary>
        /// <param name="sender">送信者.</param>
        /// <param name="e">Facility強化イベント引数.</param>
        public static void OnFacilityUpgrade(object sender, FacilityUpgradeEventArgs e)
        {
            var handler = GameEvent.FacilityUpgrade;
            if (handler != null)
            {
                // FacilityUpgrade handlers receive FacilityUpgradeEventArgs, so they cannot share
                // a handler method with the other facility events.
                handler(sender, e);
            }
        }

        /// <summary>
        /// Facility開始イベントハンドラ
        /// </summary>
        public static event GameEventHandler<FacilityEventArgs> FacilityGather;

        /// <summary>
        /// Facility開始時.
        /// </summary>
        /// <param name="sender">送信者.</param>
        /// <param name="e">Facility開始イベント引数.</param>
        public static void OnFacilityGather(object sender, FacilityEventArgs e)
        {
            var handler = GameEvent.FacilityGather;
            if (handler != null)
            {
                // Subscribers added during this call are not invoked for it, because the snapshot
                // was taken before the call.
                handler(sender, e);
            }
        }

        /// <summary>
        /// Facility休憩イベントハンドラ
        /// </summary>
        public static event GameEventHandler<FacilityEventArgs> FacilityRest;

        /// <summary>
        /// Facility休憩時.
        /// </summary>
        /// <param name="sender">送信者.</param>
        /// <param name="e">Facility休憩イベント引数.</param>
        public static void OnFacilityRest(object sender, FacilityEventArgs e)
        {
            var handler = GameEvent.FacilityRest;
            if (handler != null)
            {
                // Likewise, a subscriber removed while the list is running still receives this
                // raise if it was in the snapshot.
                handler(sender, e);
            }
        }
        #endregion

        #region Happiness

        /// <summary>
        /// Happiness秒数追加イベントハンドラ
        /// </summary>
        public static event GameEventHandler<CommonEventArgs> HappySecondsAdded;

        /// <summary>
        /// Happiness秒数追加時.
        /// </summary>
        /// <param name="sender">送信者.</param>
        /// <param name="e">Happiness秒数追加イベント引数.</param>
        public static void OnHappySecondsAdded(object sender, CommonEventArgs e)
        {
            var handler = GameEvent.HappySecondsAdded;
            if (handler != null)
            {
                // HappySecondsAdded is one of six events typed with CommonEventArgs, with
                // DecoEarn, FarmRender, SwitchFarm, LazyLoadStart and LazyLoadEnd.
                handler(sender, e);
            }
        }
        #endregion

        #region Deco
        /// <summary>
        /// デコ獲得
        /// </summary>
        public static event GameEventHandler<CommonEventArgs> DecoEarn;

        /// <summary>
        /// デコ獲得時.
        /// </summary>
        /// <param name="sender">送信者.</param>
        /// <param name="e">デコ獲得イベント引数.</param>
        public static void OnDecoEarn(object sender, CommonEventArgs e)
        {
            var handler = GameEvent.DecoEarn;
            if (handler != null)
            {
                // DecoEarn carries only CommonEventArgs, so any detail handlers need must travel
                // in that base type.
                handler(sender, e);
            }
        }
        #endregion

        #region Achievement

        /// <summary>
        /// 実績実績履歴増加
        /// </summary>
        public static event GameEventHandler<AchievementIncrementEventArgs> AchievementIncrement;

        /// <summary>
        /// 実績実績履歴増加
        /// </summary>
        /// <param name="sender">送信者.</param>
        /// <param name="e">実績更新イベント引数.</param>
        public static void OnAchievementIncrement(object sender, AchievementIncrementEventArgs e)
        {
            var handler = GameEvent.AchievementIncrement;
            if (handler != null)
            {
                // AchievementIncrement passes AchievementIncrementEventArgs, a different type from
                // the AchievementEventArgs of AchievementComplete.
                handler(sender, e);
            }
        }

        /// <summary>
        /// 実績実績報酬獲得
        /// </summary>
        public static event GameEventHandler<AchievementEventArgs> AchievementComplete;

        /// <summary>
        /// 実績報酬獲得
        /// </summary>
        /// <param name="sender">送信者.</param>
        /// <param name="e">実績報酬獲得イベント引数.</param>
        public static void OnAchievementComplete(object sender, AchievementEventArgs e)
        {
            var handler = GameEvent.AchievementComplete;
            if (handler != null)
            {
                // AchievementComplete handlers receive AchievementEventArgs as given by the
                // caller.
                handler(sender, e);
            }
        }
        #endregion

        #region Quest
        /// <summary>
        /// クエスト開始
        /// </summary>
        public static event GameEventHandler<QuestEventArgs> Quest;

        /// <summary>
        /// クエスト開始
        /// </summary>
        /// <param name="sender">送信者.</param>
        /// <param name="e">クエストイベント引数.</param>
        public static void OnQuest(object sender, QuestEventArgs e)
        {
            var handler = GameEvent.Quest;
            if (handler != null)
            {
                // QuestCompleteAction raises this with a null sender and QuestEventArgs whose
                // IsNew is true and IsComplete false.
                handler(sender, e);
            }
        }

        /// <summary>
        /// クエスト発令
        /// </summary>
        public static event GameEventHandler<QuestEventArgs> EventQuest;

        /// <summary>
        /// クエスト発令
        /// </summary>
        /// <param name="sender">送信者.</param>
        /// <param name="e">クエストイベント引数.</param>
        public static void OnEventQuest(object sender, QuestEventArgs e)
        {
            var handler = GameEvent.EventQuest;
            if (handler != null)
            {
                // EventQuest shares QuestEventArgs with Quest; nothing here links the two, the
                // caller chooses which one to raise.
                handler(sender, e);
            }
        }
        #endregion

        #region Camera Event
        /// <summary>
        /// 牧場更新
        /// </summary>
        public static event GameEventHandler<CommonEventArgs> FarmRender;

        /// <summary>
        /// 牧場更新
        /// </summary>
        /// <param name="sender">送信者.</param>
        /// <param name="e">イベント引数.</param>
        public static void OnFarmRender(object sender, CommonEventArgs e)
        {
            var handler = GameEvent.FarmRender;
            if (handler != null)
            {
                // FarmRender handlers run synchronously, so slow work in them delays the code that
                // raised it.
                handler(sender, e);
            }
        }

        /// <summary>
        /// ADVボタンインジケーターチェック
        /// </summary>
        public static event GameEventHandler<CheckAdvIndicatorEventArgs> CheckAdvIndicator;

        /// <summary>
        /// ADVボタンインジケーターチェック
        /// </summary>
        /// <param name="sender">送信者.</param>
        /// <param name="e">イベント引数.</param>
        public static void OnCheckAdvIndicator(object sender, CheckAdvIndicatorEventArgs e)
        {
            var handler = GameEvent.CheckAdvIndicator;
            if (handler != null)
            {
                // CheckAdvIndicator is the only event in the camera region with its own argument
                // type.
                handler(sender, e);
            }
        }

        /// <summary>
        /// 牧場切替
        /// </summary>
        public static event GameEventHandler<CommonEventArgs> SwitchFarm;

        /// <summary>
        /// 牧場切替
        /// </summary>
        /// <param name="sender">送信者.</param>
        /// <param name="e">イベント引数.</param>
        public static void OnSwitchFarm(object sender, CommonEventArgs e)
        {
            var handler = GameEvent.SwitchFarm;
            if (handler != null)
            {
                // SwitchFarm is forwarded with CommonEventArgs, the same type as FarmRender.
                handler(sender, e);
            }
        }
        #endregion

        #region Lazy Load
        /// <summary>
        /// 遅延読み込み開始イベント
        /// </summary>
        public static event GameEventHandler<CommonEventArgs> LazyLoadStart;

        /// <summary>
        /// 遅延読み込み開始
        /// </summary>
        /// <param name="sender">送信者.</param>
        /// <param name="e">イベント引数.</param>
        public static void OnLazyLoadStart(object sender, CommonEventArgs e)
        {
            // LazyLoadStart and LazyLoadEnd are separate events; nothing here requires that End
            // follows Start.
            var handler = GameEvent.LazyLoadStart;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// 遅延読み込み終了イベント
        /// </summary>
        public static event GameEventHandler<CommonEventArgs> LazyLoadEnd;

        /// <summary>
        /// 遅延読み込み終了
        /// </summary>
        /// <param name="sender">送信者.</param>
        /// <param name="e">イベント引数.</param>
        public static void OnLazyLoadEnd(object sender, CommonEventArgs e)
        {
            var handler = GameEvent.LazyLoadEnd;
            if (handler != null)
            {
                // LazyLoadEnd is raised the same way; the pairing of start and end is left to the
                // callers.
                handler(sender, e);
            }
        }
        #endregion
    }
}
