namespace Melvator.Analytics.Logger
{
    public class Farm : LoggerBase
    {
        /// <summary>
        /// 다른 유저농장 방문
        /// </summary>
        public static void Visit(string uid)
        {
        }
    }
}
