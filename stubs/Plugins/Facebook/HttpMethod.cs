// Stand-in for the Facebook SDK's HttpMethod: how a Graph API call is sent.
namespace Facebook.Unity
{
    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }
}
