// Stand-in for BestHTTP's OnRequestFinishedDelegate: the callback a finished request calls.
namespace BestHTTP
{
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);
}
