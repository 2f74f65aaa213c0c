/*
 * A plain mission record of type, parameter id and count. The empty constructor leaves all three
 * at their defaults, and the other constructor sets them together.
 */
using System;
using Melvator.Types;

namespace Melvator.Struct {
    public class MissionInfo
    {
        public MissionInfo()
        {
        }
        public MissionInfo
        (
            MissionType type,
            string paramId,
            int count
        )
        {
            this.Type = type;
            this.ParamId = paramId;
            this.Count = count;
        }

        public MissionType Type { get; set; }
        public string ParamId { get; set; }
        public int Count { get; set; }
    }
}
