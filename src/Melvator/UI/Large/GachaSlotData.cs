/*
 * Holds a gacha's data together with a closed flag and a Close string.
 */
using Melvator.Data;

namespace Melvator.UI.Large{
	public class GachaSlotData {
		public GachaData Data { get; set; }
		public bool IsClosed { get; set; }
		public string Close { get; set; }
	}
}
