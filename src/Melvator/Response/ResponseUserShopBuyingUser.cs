/*
 * Reply that lists the users who bought from a user shop, each with a name and profile image.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Melvator.Model;
using Melvator.Struct;

namespace Melvator.Response
{
    public class ResponseUserShopBuyingUser : ResponseBase
    {
        public ResponseUserShopBuyingUser() {}

        public List<UserShopBuyingUser> BuyingUsers { get; set; }
    }
}
