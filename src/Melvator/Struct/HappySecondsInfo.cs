/*
 * One happy-seconds touch: a user touched a decoration on a friend's farm. FriendUserId is the
 * other side (the farm's owner in one's own touches of today, the toucher in the list of what one
 * received). Seconds is how much production time it takes off; Used marks seconds already applied
 * and ReceivedAt the time the owner took the gift (0 while it waits on the decoration).
 */
namespace Melvator.Struct {
    public class HappySecondsInfo
    {
        public long Key { get; set; }
        public string FriendUserId { get; set; }
        public string ObjectId { get; set; }
        public string DataId { get; set; }
        public int Seconds { get; set; }
        public long CreatedAt { get; set; }
        public long ReceivedAt { get; set; }
        public bool Used { get; set; }
    }
}
