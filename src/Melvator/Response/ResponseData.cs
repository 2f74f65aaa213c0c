/*
 * Defines two response shapes. One holds a plain string-to-string map. The other describes a
 * master data zip plus per-file cache entries and update entries.
 */
using System.Collections.Generic;
using Melvator.Struct;

namespace Melvator.Response
{
	public class ResponseData : ResponseBase
	{
		public ResponseData() { }
		public Dictionary<string, string> Data { get; set; }
	}

	public class ResponseDataInfo : ResponseBase
	{
		public ResponseDataInfo() { }
		public MasterDataZipInfo ZipInfo { get; set; }
		public Dictionary<string, FileCacheInfo> UpdateFiles { get; set; }
		public List<MasterDataUpdateInfo> UpdateData { get; set; }
	}
}
