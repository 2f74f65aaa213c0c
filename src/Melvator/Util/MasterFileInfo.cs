/*
 * Serializable value that describes one master data file by name, size and hash.
 */
using System;

namespace Melvator.Util
{
	[Serializable]
	public struct MasterFileInfo 
	{
		public string fileName { get; set; }
		public int fileSize { get; set; }
		public string hash { get; set; }
    }
}
