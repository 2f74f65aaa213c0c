/*
 * One advertisement entry: the advertiser's id, profile url, level and name, whether user info is
 * provided, the advertised slot and its shop, and a visit flag.
 */
using Newtonsoft.Json;
using Melvator.Model;

namespace Melvator.Struct
{
    public class AdvertiseInfo
    {
        public AdvertiseInfo(){}
        public string UserId { get; set; }
        public string ProfileUrl { get; set; }
        public bool IsProvideUserInfo { get; set; }
        public int Level { get; set; }
        public string Name { get; set; }
        public int Slot { get; set; }
        public UserShopModel UserShop { get; set; }
        public bool IsVisit { get; set; }
        
    }
}
