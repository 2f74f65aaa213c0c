namespace Melvator.Struct
{
    /// <summary>
    /// 다른 유저에게 받은 도움: 어떤 도움인지, 대상(시설 오브젝트 ID 등), 도와준 유저.
    /// </summary>
    public class UserHelpRequestInfo
    {
        public UserHelpRequestInfo() {}

        public HelpRequestType HelpRequestType { get; set; }
        public string HelpParamValue { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
        public int UserLevel { get; set; }
        public string UserProfileUrl { get; set; }
        public bool IsProvideUserInfo { get; set; }
    }
}
