/*
 * Holds one group's collection state. Clone returns a shallow MemberwiseClone copy.
 */
using System;
using UnityEngine;

public class CollectionChestGroupData : ICloneable
{
    public CollectionGroupState State { get; set; }

    public object Clone()
    {
        return MemberwiseClone();
    }
}
