// Stand-in for the Facebook SDK's MiniJSON namespace: the project imports it but calls none of it.
namespace Facebook.MiniJSON
{
    internal static class Json
    {
    }
}
