/*
 * Init must run first: it creates the crash reporter client once and sets Iga, the switch that
 * every session and user-id call checks, so before Init those calls do nothing. Login stores the
 * user id. StartSession sends that id again for logged-in sessions. LogException adds it to crash
 * reports and needs it before writing to the server error log. The Facebook, Tapjoy and
 * transaction events only go to the game's own logger.
 */
using System;
using System.Collections.Generic;
using IgaworksUnity;
using Melvator.Action;
using Melvator.Farm;
using Melvator.GameAction.Log;
using Melvator.Response;
using Melvator.Types;
using Melvator.UnityUtils;

namespace Melvator.Analytics
{
    /// <summary>
    /// Analytics and crash reports of the game: the Igaworks session and user id, the events the
    /// loggers send, and exceptions, which go to the log, to the crash reporter and, once the user
    /// has logged in, to the game server's client error log (lightly, without the stack trace, when asked so).
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// Iga is false on China builds; there the Igaworks plugin is never initialized and every
        /// session and user-id call is skipped.
        /// </summary>
        public static bool Iga { get; private set; }

        public static Unity3DRavenCS.RavenClient ravenClient;

        private static string userId;

        public static void Init()
        {
            // The null check keeps a second Init from replacing the client. While it is null,
            // LogException sends no crash report.
            if (ravenClient == null)
            {
                ravenClient = new Unity3DRavenCS.RavenClient();
            }

            Iga = !SystemOption.IsChinaBuild;
            if (Iga)
            {
                IgaworksUnityWrapper.Common.InitPlugin();
            }
        }

        public static void StartSession(bool isLoggedIn)
        {
            if (!Iga)
            {
                return;
            }

            IgaworksUnityWrapper.Common.startSession();
            // The id is sent again only when the caller says the user is logged in and Login has
            // already stored a non-empty id.
            if (isLoggedIn && !string.IsNullOrEmpty(userId))
            {
                IgaworksUnityWrapper.Common.setUserId(userId);
            }
        }

        public static void StopSession()
        {
            if (Iga)
            {
                IgaworksUnityWrapper.Common.endSession();
            }
        }

        public static void Login(string loginUserId)
        {
            // The id is kept even when Iga is off, because LogException uses it for crash reports
            // and the server log.
            userId = loginUserId;
            if (Iga)
            {
                IgaworksUnityWrapper.Common.setUserId(userId);
            }
        }

        public static void FacebookLogEvent(string action)
        {
            Melvator.Log.Logger.Instance.LogFormat("Facebook", "{0}", action);
        }

        public static void TapjoyLogEvent(string category, string action, string label, long value)
        {
            Melvator.Log.Logger.Instance.LogFormat("Tapjoy", "{0} {1} {2} {3}", category, action, label, value);
        }

        public static void LogTransaction(IAP.Product product)
        {
            Melvator.Log.Logger.Instance.LogFormat("Transaction", "{0}", product);
        }

        public static void LogException(string message, bool withStackTrace = true)
        {
            // With withStackTrace false, an empty trace goes to the logger, the crash reporter and
            // the server, and the action's light flag gets !withStackTrace, that is true.
            string stackTrace = withStackTrace ? Environment.StackTrace : string.Empty;
            Melvator.Log.Logger.Instance.LogErrorFormat("Exception", "{0}\n{1}", message, stackTrace);
            if (ravenClient != null)
            {
                ravenClient.CaptureException(message, stackTrace, new Dictionary<string, string>()
                {
                    {"userid", userId}
                });
            }
            // Before Login, or with an empty id, only the local log and the crash reporter get the
            // error.
            if (!string.IsNullOrEmpty(userId))
            {
                var info = new ClientLogInfo { OStype = Version.OSType, Deploytarget = Version.DeployTarget, VersionNum = Version.NumericVersion, Locale = GameSettings.Locale };
                var action = new ClientErrorLogWriteAction(User.Instance.Context, message, stackTrace, LogLevel.ERROR, info, !withStackTrace);
                // The response is not used: the callback returns true whatever comes back.
                new ActionHelper<ResponseBase>(action).StartCoroutine(null, response => true);
            }
        }
    }
}
