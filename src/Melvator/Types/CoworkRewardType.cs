/*
 * Three cowork reward kinds, personal, global and after-global, numbered 0 to 2.
 */
namespace Melvator.Types
{
    public enum CoworkRewardType
    {
        Personal = 0,
        Global = 1,
        AfterGlobal = 2,

    }
}
