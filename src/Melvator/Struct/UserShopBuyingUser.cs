/*
 * Buyer entry with a name and a profile image string.
 */
using Newtonsoft.Json;
using Melvator.Model;

namespace Melvator.Struct
{
    public class UserShopBuyingUser
    {
        public UserShopBuyingUser() {}

        public string Name { get; set; }
        public string ProfileImage { get; set; }
    }
}
