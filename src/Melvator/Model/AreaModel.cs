/*
 * Holds which farm areas have been expanded and which bridges repaired, as lists of ids that start
 * empty.
 */
namespace Melvator.Model
{
    using System.Collections.Generic;

    /// <summary>
    /// 농장 영역: 확장한 영역과 수리한 다리
    /// </summary>
    public class AreaModel
    {
        public AreaModel()
        {
            this.ExpandedAreas = new List<string>();
            this.RepairedBridges = new List<string>();
        }

        public List<string> ExpandedAreas { get; set; }

        public List<string> RepairedBridges { get; set; }

        public bool IsRepairedBridge(string bridgeId)
        {
            // Answers false instead of throwing when the list has been set to null.
            return this.RepairedBridges != null && this.RepairedBridges.Contains(bridgeId);
        }
    }
}
