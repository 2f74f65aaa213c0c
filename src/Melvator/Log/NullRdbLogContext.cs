/*
 * IRdbLogger implementation whose only method, LogLandmarkExpUp, accepts its arguments and does
 * nothing with them.
 */
namespace Melvator.Log
{
    /// <summary>
    /// RDB用ログコンテキストの空実装
    /// </summary>
    public class NullRdbLogContext : IRdbLogger
    {
        #region ctor
        public NullRdbLogContext()
        {

        }
        #endregion

        #region IRdbLogger members
        public void LogLandmarkExpUp(string objectId, string dataId, int totalExp, int totalGold, int prevLevel, int resultLevel, int prevExp, int resultExp, string decoList)
        {

        }
        #endregion
    }
}
