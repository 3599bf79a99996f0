/*
 * Serializable definition of one collection group: its name, reward items, background color and
 * sprite, and an array of buildings hidden from the inspector.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class CollectionChestGroupInfo
{
    public string GroupName;
    public InventoryPrefabItemInfo[] RewardItems;

    public Color BackColor;
    public Sprite BackSprite;

    [HideInInspector] public Building[] buildings;
}
