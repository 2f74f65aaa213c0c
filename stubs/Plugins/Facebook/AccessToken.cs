// Stand-in for the Facebook SDK's AccessToken: no one signs in, so there is never a current token.
namespace Facebook.Unity
{
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get { return null; } }

        public string UserId { get; }
    }
}
