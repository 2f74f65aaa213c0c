/*
 * Formats each message as "[channel] message" and writes it to Unity's Debug log. Instance is one
 * eagerly created object. The WriteRdb* methods only write to that Debug log too, using a channel
 * of "Rdb." plus the table name. They prefix the user id from the context, or an empty id when the
 * context or its User is null.
 */
using System;
using Melvator.Context;
using Melvator.Types;
using UnityEngine;

namespace Melvator.Log
{
    /// <summary>
    /// The game's log: messages by channel, and the records of what an action changed
    /// (items, materials, currencies, levels, workers) with the user they belong to.
    /// </summary>
    public class Logger
    {
        private static readonly Logger instance = new Logger();

        public static Logger Instance
        {
            get { return instance; }
        }

        public void LogFormat(string channel, string format, params object[] args)
        {
            Debug.Log(Line(channel, format, args));
        }

        public void LogError(string channel, string message)
        {
            Debug.LogError(Line(channel, message));
        }

        public void LogErrorFormat(string channel, string format, params object[] args)
        {
            Debug.LogError(Line(channel, format, args));
        }

        public void LogWarningFormat(string channel, string format, params object[] args)
        {
            Debug.LogWarning(Line(channel, format, args));
        }

        public void LogException(string channel, Exception e, string message)
        {
            // The message comes first, followed by the exception's text.
            Debug.LogError(Line(channel, "{0} {1}", message, e));
        }

        public void WriteRdbChangeItemLog(BaseSessionContext context, string dataId, long before, long change, long after, object memo)
        {
            // The change is printed with a sign: dataId "A", before 10, change -3 and after 7 give
            // "A 10-3 = 7" followed by the memo; a change of 0 prints "+0".
            WriteRdb(context, "ChangeItem", "{0} {1}{2:+#;-#;0} = {3} {4}", dataId, before, change, after, memo);
        }

        public void WriteRdbChangeMaterialLog(BaseSessionContext context, string dataId, long before, long change, long after, object memo)
        {
            WriteRdb(context, "ChangeMaterial", "{0} {1}{2:+#;-#;0} = {3} {4}", dataId, before, change, after, memo);
        }

        public void WriteRdbCurrencyHistoryLog(BaseSessionContext context, CurrencyType type, string dataId, string memo, long before, long change, long bonusBefore, long bonusChange, long after, bool paid)
        {
            // The printed order differs from the parameter order: after comes before the bonus
            // values, and memo comes last.
            WriteRdb(context, "Currency", "{0} {1} {2}{3:+#;-#;0} = {4} bonus {5}{6:+#;-#;0} paid:{7} {8}", type, dataId, before, change, after, bonusBefore, bonusChange, paid, memo);
        }

        public void WriteRdbLevelUp(BaseSessionContext context)
        {
            // The level is read before WriteRdb's null check, so this method needs a context with
            // a User.
            WriteRdb(context, "LevelUp", "{0}", (int)context.User.Info.Level);
        }

        public void WriteRdbWareHouseExpand(BaseSessionContext context, string dataId, int level, string memo, long itemCount)
        {
            WriteRdb(context, "WareHouseExpand", "{0} level:{1} items:{2} {3}", dataId, level, itemCount, memo);
        }

        public void WriteRdbQltons(BaseSessionContext context, string objectId, int level, string memo, string kind, long before, long after)
        {
            WriteRdb(context, "Qltons", "{0} level:{1} {2} {3} -> {4} {5}", objectId, level, kind, before, after, memo);
        }

        private void WriteRdb(BaseSessionContext context, string table, string format, params object[] args)
        {
            string userId = context != null && context.User != null ? context.User.UserId : string.Empty;
            // The user prefix is joined to the format string itself, so the argument indices stay
            // the same.
            Debug.Log(Line("Rdb." + table, "user:" + userId + " " + format, args));
        }

        private static string Line(string channel, string format, params object[] args)
        {
            // Without arguments the text is used as it is, so braces in a plain LogError message
            // are not parsed as format items.
            string message = args == null || args.Length == 0 ? format : string.Format(format, args);
            return string.Format("[{0}] {1}", channel, message);
        }
    }
}
