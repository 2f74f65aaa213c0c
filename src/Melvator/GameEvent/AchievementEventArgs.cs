/*
 * Event arguments pairing a data id with an achievement type; the one-argument constructor chains
 * to the two-argument one with AchievementType.Main.
 */
using System;
using Melvator.Types;

namespace Melvator.GameEvent
{
    public class AchievementEventArgs : CommonEventArgs
    {
        public AchievementEventArgs(string dataId)
            : this(dataId, AchievementType.Main)
        {
        }

        public AchievementEventArgs(string dataId, AchievementType type)
            : base(dataId)
        {
            Type = type;
        }

        public AchievementType Type
        {
            get;
            set;
        }
    }
}
