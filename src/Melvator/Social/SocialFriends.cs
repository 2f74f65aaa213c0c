using System.Collections.Generic;

namespace Melvator.Social
{
    /// <summary>
    /// SNS(카카오) 친구 목록. 친구 화면의 SNS 탭이 이 목록을 정렬하고 검색한다.
    /// </summary>
    public class SocialFriends
    {
        public class Friend
        {
            public string userid;
            public string nickname;
        }

        private static SocialFriends _instance;

        public static SocialFriends Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new SocialFriends();
                return _instance;
            }
        }

        public List<Friend> friends = new List<Friend>();
    }
}
