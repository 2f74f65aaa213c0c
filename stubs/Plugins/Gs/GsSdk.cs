// Stand-in for the Gs sign-in SDK's namespace: the project imports it but calls none of its types.
namespace Gs
{
    internal static class GsSdk
    {
    }
}
