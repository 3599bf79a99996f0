/*
 * Holds one building's saved progress and makes copies whose reward list is rebuilt from each
 * entry's own Clone, not shared.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class BuildingInfo : ICloneable
{
    public BuildingInfo()
    {
    }

    public int State { get; set; }

    public List<LevelNumberInfo> CollectedRewardsOnLevels { get; set; }

    public bool Completed { get; set; }

    public int BuildingType { get; set; }

    public int UpgradeLevel { get; set; }
    public DateTime LastUpdateTime { get; set; }
    public object Clone()
    {
        // The shallow copy still shares the original's list until the next step replaces it.
        var clone = (BuildingInfo)this.MemberwiseClone();
        // A null list stays null in the clone.
        if(this.CollectedRewardsOnLevels != null)
            clone.CollectedRewardsOnLevels = clone.CollectedRewardsOnLevels.Select(x => (LevelNumberInfo)x.Clone()).ToList();
        return clone;
    }
}
