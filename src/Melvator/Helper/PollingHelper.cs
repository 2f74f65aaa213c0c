using UnityEngine;
using Melvator.Farm;

namespace Melvator.Helper
{
    /// <summary>
    /// 폴링 응답을 보고 새 소식이 있는지 판단한다.
    /// </summary>
    public static class PollingHelper
    {
        /// <summary>
        /// 내 게시판의 마지막 글 번호가 BoardUI 가 마지막으로 본 번호(PollingPrivateBoardLastId)보다 크면
        /// 새 글이 있는 것으로 보고 PrivateBoardNewCount 를 남긴다. (게시판을 열면 FarmUI 가 지운다)
        /// </summary>
        public static bool CheckPrivateBoard(long privateBoardLastId)
        {
            string userId = User.Instance.UserId;
            long seenLastId;
            if (!long.TryParse(PlayerPrefs.GetString(string.Format("{0}.{1}", userId, "PollingPrivateBoardLastId"), "0"), out seenLastId))
                seenLastId = 0;

            if (privateBoardLastId <= seenLastId)
                return false;

            PlayerPrefs.SetInt(string.Format("{0}.{1}", userId, "PrivateBoardNewCount"), 1);
            PlayerPrefs.Save();
            return true;
        }
    }
}
