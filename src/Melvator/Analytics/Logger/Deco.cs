/*
 * Logs decoration purchases from the shop and the gacha, each as an event under "deco" followed by
 * a retention event. The gamemoney and cash arguments are not forwarded, so every event carries
 * value 0.
 */
using System.Text;
using System.Collections.Generic;

namespace Melvator.Analytics.Logger
{
    public class Deco : LoggerBase
    {
        private static string Category = "deco";

        public static void ShopBuy(string id, int gamemoney)
        {
            LogEvent(Category, "shop_buy", id);
            Retention("shop_buy");
        }

        public static void GachaBuy(string id, int cash)
        {
            LogEvent(Category, "gacha_buy", id);
            Retention("gacha_buy");
        }

        public static void GachaBuyMany(List<string> id, int cash)
        {
            // Joins the ids with commas and no spaces, so [a, b, c] gives "a,b,c"; an empty list
            // gives an empty label.
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < id.Count; i++)
            {
                if (i > 0)
                    text.Append(',');

                text.Append(id[i]);
            }
            LogEvent(Category, "gacha_buy_many", text.ToString());
            Retention("gacha_buy_many");
        }
    }
}
