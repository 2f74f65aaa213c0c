/*
 * Stores pending production completions in ObscuredPrefs as UTF-8 JSON and keeps one Android local
 * notification scheduled for when the last of them finishes. The schedule, remove and reduce
 * methods each read the list, change it and pass it to UpdateProductionComplete. That method
 * cancels the current production push, prunes, saves, builds the message and reserves again.
 * Reserve and Cancel call the Android broker class, and Reserve moves or drops notifications
 * falling between 22:00 and 8:00 when night notices are off.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using UnityEngine;
using Melvator.Data;

namespace Melvator.Util
{
    public static class LocalPushNotification
    {
        // シリアライズした生産品リストを保存しておく環境設定値のキー
        private const string PREF_PRODUCTS = "push_products";

        // Push通知予約した最新の生産品時間
        private const string PREF_LATEST_PUSHTIME = "push_latest";

        /// <summary>
        /// 生産完了のプッシュ通知を設定します
        /// </summary>
        /// <param name="itemId">商品ID</param>
        /// <param name="objectId">設置物ID</param>
        /// <param name="delay">追加の待ち時間</param>
        public static void ScheduleProductionComplete(string itemId, string objectId, long delay = 0)
        {
            // チュートリアル中は通知を予約しない
            if (!Farm.User.Instance.TutorialStep.ContainsKey((int)Status.Tutorial.Step.PortionShippingA))
            {
                return;
            }

            var products = GetScheduledProductions();

            // The finish time is now plus the item's production time plus delay, minus 10; for
            // example, now 1000, production time 300 and delay 0 give 1290.
            long systemTimestamp = Timer.GetTimestamp();
            ItemData itemData = ConstData.Instance.Item[itemId];
            long timeUnit = (long)(itemData.ProductionTime + delay);
            long finishTimestamp = (systemTimestamp + timeUnit) - 10;

            // 完成時刻が確定した生産品を登録します
            products.Add(new Product(itemId, objectId, finishTimestamp));
            UpdateProductionComplete(products);
        }

        public static void RemoveProductionComplete(string objectId)
        {
            List<Product> products = GetScheduledProductions();
            // Removes every entry for the object; when none matched, nothing is rescheduled and
            // the current push is left as it is.
            int count = products.RemoveAll(x => x.ObjectId == objectId);
            if (count > 0)
            {
                UpdateProductionComplete(products);
            }
        }

        public static void ReduceProductionComplete(int duration)
        {
            List<Product> products = GetScheduledProductions();
            // Moves each finish time earlier by duration and always reschedules, even for an empty
            // list.
            products.ForEach(x => x.FinishTime -= duration);
            UpdateProductionComplete(products);
        }

        private static void UpdateProductionComplete(List<Product> products)
        {
            // いったん通知予約を解除します
            Cancel(Define.PushProductionId);

            // 生産完成通知をスケジュールします
            long latest = ObscuredPrefs.GetLong(PREF_LATEST_PUSHTIME);
            long now = Timer.GetTimestamp();
            // Finished entries are pruned only once the previously reserved time has passed, and
            // before that they still appear in the message. For example, with latest 2000 and now
            // 1500, an entry that finished at 1400 is kept.
            if (latest <= now)
            {
                products.RemoveAll(x => x.FinishTime <= now);
            }
            // The list is saved before the empty check, so an emptied list is stored and no push
            // is reserved.
            SetScheduledProductions(products);

            // 生産完成リストがない場合は通知予約をしない
            if (products.Count == 0)
            {
                return;
            }

            // 製品単位でグループ化し、本文を組み立てます
            var groupedByItemId = products.GroupBy(x => x.ItemId);
            string message = string.Empty;
            // More than five distinct items gives a count-only message. Otherwise each item name
            // is listed with ×n when it appears more than once, so two of A and one of B give A×2,
            // B.
            if (groupedByItemId.Count() > 5)
            {
                message = L.Format("Push.ProductionMultipleCompleteMsg", groupedByItemId.Count());
            }
            else
            {
                IEnumerable<string> nameWithCounts = groupedByItemId.Select(x => L.Item(x.Key) +
                    (x.Count() == 1 ? string.Empty : "×" + x.Count()));
                message = L.Format("Push.ProductionCompleteMsg", String.Join(", ", nameWithCounts.ToArray()));
            }

            string title = L.Get("Push.Title.ProductionCompleteMsg", true);
            // One notification covers the whole list and fires at the latest finish time. That
            // time is stored so the next update can tell whether it has passed.
            long lastFinishTimestamp = products.Max(x => x.FinishTime);
            long delayUntilComplete = lastFinishTimestamp - now;

            // 生産品完成通知をスケジュールする
            ObscuredPrefs.SetLong(PREF_LATEST_PUSHTIME, lastFinishTimestamp);
            Reserve(Define.PushProductionId, title, message, (int)delayUntilComplete);
        }

        private static List<Product> GetScheduledProductions()
        {
            byte[] products = ObscuredPrefs.GetByteArray(PREF_PRODUCTS);
            // An empty stored value, unreadable JSON or a null result all give an empty list
            // instead of an exception.
            if (products.Length == 0)
            {
                return new List<Product>();
            }

            try
            {
                string json = Encoding.UTF8.GetString(products);
                var list = JsonConvert.DeserializeObject<List<Product>>(json);
                return list ?? new List<Product>();
            }
            catch (JsonException)
            {
                return new List<Product>();
            }
        }

        /// <summary>
        /// シリアライズした生産品リストを保存し、都度Saveを呼んでおく
        /// </summary>
        private static void SetScheduledProductions(List<Product> products)
        {
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(products));

            ObscuredPrefs.SetByteArray(PREF_PRODUCTS, bytes);
            ObscuredPrefs.Save();
        }

        /// <summary>
        /// 予約中の生産完了通知がなければ、通知を予約する
        /// </summary>
        public static void TryReserveOnlyOnePush(string pushId, string msg, int delay)
        {
            // The push is cancelled before the check, so when production is pending the earlier
            // reservation for pushId is removed and not replaced.
            Cancel(pushId);
            var products = GetScheduledProductions();

            long latest = ObscuredPrefs.GetLong(PREF_LATEST_PUSHTIME);
            long now = Timer.GetTimestamp();
            // Uses the same pruning rule as UpdateProductionComplete, but the pruned list is not
            // saved here.
            if (latest <= now)
            {
                products.RemoveAll(x => x.FinishTime <= now);
            }

            if (products.Count > 0)
            {
                return;
            }

            string title = L.Get("Push.Title.General", true);
            Reserve(pushId, title, msg, delay);
        }

        /// <summary>
        /// 通知を予約する
        /// </summary>
        public static void Reserve(string pushId, string title, string message, int delay)
        {
            // 深夜通知しない設定の場合
            if (!UnityUtils.GameSettings.IsNoticeMidnight)
            {
                // 通知予定時刻を計算する
                long timestamp = Timer.GetTimestamp();
                DateTime after = Timer.ToDateTimeLocal(timestamp + delay);

                // 22時～8時の場合は通知時刻を調整
                if (after.Hour >= 22 || after.Hour < 8)
                {
                    // 生産完了通知は通知しない
                    if (pushId == Define.PushProductionId)
                    {
                        return;
                    }

                    // From 22:00 on, the time moves to 8:00 the next day, and before 8:00 to 8:00
                    // the same day. For example, 23:30 becomes 8:00 the next morning and 3:00
                    // becomes 8:00 that day.
                    int adjustDay = after.Hour >= 22 ? 1 : 0;
                    var to = new DateTime(after.Year, after.Month, after.Day, 8, 0, 0).AddDays(adjustDay);
                    long target = Timer.GetTimestampFromLocalDateTime(to);
                    delay = (int)(target - timestamp);

                    // Shifted notifications share one id, and the previous one is cancelled first,
                    // so a new night-shifted push replaces the earlier one.
                    pushId = Define.PushMidnightId;
                    Cancel(pushId);
                }
            }

            // The using block disposes the Java class handle after each call.
            using (var client = new AndroidJavaClass(Define.LocalPushBrokerClass))
            {
                client.CallStatic("Reserve", pushId, title, message, delay);
            }
        }

        /// <summary>
        /// 指定した通知を解除します
        /// </summary>
        public static void Cancel(string pushId)
        {
            using (var client = new AndroidJavaClass(Define.LocalPushBrokerClass))
            {
                client.CallStatic("Cancel", pushId);
            }
        }

        /// <summary>
        /// Newtonsoft serializes this through its public properties and rebuilds it through its
        /// constructor, whose parameter names match those properties.
        /// </summary>
        [Serializable]
        private class Product
        {
            public Product(string itemId, string objectId, long finishTime)
            {
                this.ItemId = itemId;
                this.ObjectId = objectId;
                this.FinishTime = finishTime;
            }

            public string ItemId
            {
                get;
                set;
            }

            public string ObjectId
            {
                get;
                set;
            }

            public long FinishTime
            {
                get;
                set;
            }
        }
    }
}
