namespace Melvator.Helper.SDKHelper
{
    /// <summary>
    /// SDK 가 보여주는 약관. TERMS 는 이용약관(UsePolicy)의 다른 이름.
    /// </summary>
    public enum AgreementType
    {
        UsePolicy = 0,
        PrivacyPolicy,
        TERMS = UsePolicy,
    }
}
