/*
 * The day's happy-seconds counters of the player, held by StaticObjects: how many friends' farms
 * can still be visited for happy seconds today (VisitRemains of VisitLimit), and on the farm being
 * visited, how many touches were made and remain. Touches need the happy seconds event open, the
 * unlock level and a followed friend; a friend's farm not yet touched today also needs a visit
 * left.
 */
using Melvator.Data;
using Melvator.Farm;
using Melvator.Util;

namespace Melvator.Helper
{
    public class HappySecondsObject
    {
        public static HappySecondsObject Instance
        {
            get
            {
                if (StaticObjects.Instance.HappySecondsObject == null)
                {
                    StaticObjects.Instance.HappySecondsObject = new HappySecondsObject();
                }
                return StaticObjects.Instance.HappySecondsObject;
            }
        }

        public int VisitLimit { get; private set; }
        public int VisitRemains { get; private set; }
        public int TouchCount { get; private set; }
        public int TouchRemains { get; private set; }

        public void FarmInit()
        {
            ResetHappySecondsInfo();
        }

        public void ResetHappySecondsInfo()
        {
            UpdateVisitCount();
            User user = User.Instance;
            if (user.IsVisiting)
            {
                UpdateTouchCount(user.VisitingUserId);
            }
            else
            {
                TouchCount = 0;
                TouchRemains = 0;
            }
        }

        public void UpdateVisitCount()
        {
            User user = User.Instance;
            HappySecondsData data = HappySecondsHelper.SelectData();
            VisitLimit = (data != null ? data.VisitLimit : 0) + user.HappySecondsAddCountOnToday;
            VisitRemains = user.HappySecondsRemainCountOnToday;
        }

        public void UpdateTouchCount(string friendUserId)
        {
            User user = User.Instance;
            int count = 0;
            if (user.HappySecondsTouchCountOnToday != null && !string.IsNullOrEmpty(friendUserId))
            {
                user.HappySecondsTouchCountOnToday.TryGetValue(friendUserId, out count);
            }
            TouchCount = count;

            HappySecondsData data = HappySecondsHelper.SelectData();
            bool canTouch = data != null
                && (int)user.Info.Level >= HappySecondsHelper.UnlockLevel
                && user.Follows != null && user.Follows.Contains(friendUserId)
                && (TouchCount > 0 || VisitRemains > 0);
            TouchRemains = canTouch ? System.Math.Max(0, data.TouchLimit - TouchCount) : 0;
        }

        public bool TryTouch()
        {
            if (TouchRemains <= 0)
            {
                return false;
            }
            TouchRemains--;
            TouchCount++;
            return true;
        }

        public void TryTouchReverse()
        {
            TouchRemains++;
            TouchCount--;
        }

        public void OnChangeFollow(bool isFollow, string friendUserId)
        {
            if (User.Instance.VisitingUserId == friendUserId)
            {
                UpdateTouchCount(friendUserId);
            }
        }

        public void OnLevelUp()
        {
            ResetHappySecondsInfo();
        }

        public void OnBuyHappySeconds(int buyCount)
        {
            UpdateVisitCount();
        }
    }
}
