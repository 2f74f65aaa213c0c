/*
 * Declares a single RDB log entry: a landmark's exp gain, with level and exp before and after.
 */
namespace Melvator.Log
{
    /// <summary>
    /// RDB用ログコンテキスト
    /// </summary>
    public interface IRdbLogger
    {
        void LogLandmarkExpUp(string objectId, string dataId, int totalExp, int totalGold, int prevLevel, int resultLevel, int prevExp, int resultExp, string decoList);
    }
}
