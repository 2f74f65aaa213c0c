/*
 * Holds a premium NPC shop state as either a chosen item or a start time. SetItem zeroes StartAt,
 * and SetTime clears ItemId and SelectedIndex, so each call resets the other side. The constructor
 * starts with both cleared.
 */
namespace Melvator.Struct
{
    public class PremiumNPCShopInfo
    {
        public PremiumNPCShopInfo()
        {
            StartAt = 0;
            ItemId = string.Empty;
            SelectedIndex = 0;
        }

        public long StartAt { get; set; }
        public string ItemId { get; set; }
        public int SelectedIndex { get; set; }

        public void SetItem(string itemId, int selectedIndex)
        {
            StartAt = 0;
            ItemId = itemId;
            SelectedIndex = selectedIndex;
        }

        public void SetTime(long time)
        {
            ItemId = string.Empty;
            SelectedIndex = 0;
            StartAt = time;
        }
    }
}
