/*
 * Carries a client-side error report and the device details attached to it as a request action.
 * The constructor copies the message, stack trace, log level, device info and light-write flag
 * into settable properties. Execute does no local work and only returns ResultType.RunOnServer.
 * The ActionInfo and RunOnServer attributes pair the action with RequestType.ClientErrorWrite and
 * a plain ResponseBase result.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Log;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;
using Melvator.Model;

namespace Melvator.GameAction.Log
{
    /// <summary>
    /// Device snapshot sent with an error report: OS type, deploy target, version number, locale
    /// and device model. The constructor leaves every property unset.
    /// </summary>
    public class ClientLogInfo
    {
        public ClientLogInfo()
        {
        }

        public OSType OStype
        {
            get;
            set;
        }

        public DeployTarget Deploytarget
        {
            get;
            set;
        }

        public int VersionNum
        {
            get;
            set;
        }

        public string Locale
        {
            get;
            set;
        }

        public string DeviceModel
        {
            get;
            set;
        }
    }

    [ActionInfo(RequestType.ClientErrorWrite, typeof(ResponseBase), ActionInfoOption.Default)]
    public class ClientErrorLogWriteAction : ActionBase
    {
        #region Constructor
        public ClientErrorLogWriteAction(BaseSessionContext context,
                                           string errormsg, string stacktrace, LogLevel errortype, ClientLogInfo userinfo, bool iswritelightly)
            : base(context)
        {
            this.Errortype = errortype;
            this.Userinfo = userinfo;
            this.ErrorMsg = errormsg;
            this.StackTrace = stacktrace;
            this.IsWriteLightly = iswritelightly;
        } 
        #endregion

        public string ErrorMsg
        {
            get;
            set;
        }

        public string StackTrace
        {
            get;
            set;
        }

        public LogLevel Errortype
        {
            get;
            set;
        }

        public ClientLogInfo Userinfo
        {
            get;
            set;
        }

        public bool IsWriteLightly
        {
            get;
            set;
        }

        /// <summary>
        /// Returning ResultType.RunOnServer where a ResponseBase is expected relies on a conversion
        /// defined outside this class; no property is read or changed here.
        /// </summary>
        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
