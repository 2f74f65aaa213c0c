/*
 * An NPC quest reward entry, with a flag set once it has been paid out.
 */
using Melvator.Struct;

namespace Melvator.Model
{
	public class BoxRewardInfo : DataInfo
	{
		public BoxRewardInfo()
		{
		}
		
		public bool Received { get; set; }
 	}
}
