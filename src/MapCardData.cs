/*
 * Holds a map card's state, open date and new flag, cloned shallowly.
 */
using System;

public class MapCardData : ICloneable{
    public MapCardState State { get; set; }
    public DateTime OpenDate { get; set; }

	public bool NewOpen { get; set; }

    public object Clone()
    {
        return MemberwiseClone();
    }
}
