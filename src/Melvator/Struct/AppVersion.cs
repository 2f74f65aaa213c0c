/*
 * Serializable holder of a client's deploy target, OS type and integer version.
 */
using System;
using Melvator.Types;

namespace Melvator.Struct
{
	[Serializable]
	public class AppVersion
	{
		public DeployTarget DeployTarget { get; set; }
		public OSType OSType { get; set; }
		public int Version { get; set; }

	}
}
