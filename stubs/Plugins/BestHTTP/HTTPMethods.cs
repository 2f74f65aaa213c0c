// Stand-in for BestHTTP's HTTPMethods: the request methods the project sends.
namespace BestHTTP
{
    public enum HTTPMethods
    {
        Get,
        Post
    }
}
