/*
 * Holds one card's collection state. Clone returns a shallow MemberwiseClone copy.
 */
using System;

public class CollectionItemData : ICloneable
{
    public CollectionItemCardState State { get; set; }

    public object Clone()
    {
        return MemberwiseClone();
    }
}
