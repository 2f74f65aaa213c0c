/*
 * Class attribute that records a request type, a result type and a set of option flags. The two
 * query methods test the stored flags bitwise, so several options can be combined in one value.
 */
using Melvator.Network;
using System;

namespace Melvator.Attribute
{
    /// <summary>
    /// AllowMultiple lets one class carry several of these attributes, and Inherited makes them
    /// visible on derived classes as well.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class ActionInfoAttribute : System.Attribute
    {
        /// <summary>
        /// 結果の型
        /// </summary>
        public readonly Type     ResultType;
        public readonly RequestType RequestType;
        public readonly ActionInfoOption ActionInfoOption;

        /// <summary>
        /// struct of API Info
        /// </summary>
        /// <param name="responseType">This API's result type </param>
        /// <param name="actionInfoOption">traffic option </param>
        public ActionInfoAttribute(RequestType type, Type responseType, ActionInfoOption actionInfoOption = ActionInfoOption.Default)
        {
            RequestType = type;
            ResultType = responseType;
            ActionInfoOption = actionInfoOption;
        }

        [Obsolete("bool => ActionInfoOption")]
        public ActionInfoAttribute(RequestType requestType, Type resultType, bool allowGuest)
        {
            RequestType = requestType;
            ResultType = resultType;
            // Maps the legacy bool by casting true to 1 and false to 0, so the resulting option
            // depends on which ActionInfoOption member has the value 1.
            ActionInfoOption = (ActionInfoOption)(allowGuest ? 1 : 0);
        }

        /// <summary>
        /// ゲストも使用可能かどうか判定
        /// </summary>
        /// <returns></returns>
        public bool IsAllowAnonymous()
        {
            return IsActivateOption(ActionInfoOption.AllowAnonymous);
        }

        /// <summary>
        /// 指定のオプションとビットAND
        /// </summary>
        /// <param name="option"></param>
        /// <returns></returns>
        public bool IsActivateOption(ActionInfoOption option)
        {
            // True when any bit of option is also set in the stored options. An option value of 0
            // always gives false, and a multi-bit option needs only one of its bits to match.
            return ((ActionInfoOption & option) != 0);
        }
    }
}
