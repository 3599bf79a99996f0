/*
 * Card and group states are read from the local profile's dictionaries, keyed by building name and
 * by group name, and a missing entry counts as Locked. A card remembers its building and state,
 * and showing a New card writes Opened into the profile.
 */
using UnityEngine;
using UnityEngine.UI;

public enum CollectionGroupState
{
	Locked,
	Unlocked,
	Done
}

public enum CollectionItemCardState
{
	Locked,
	New,
	Opened
}

public enum MapCardState
{
	Closed,
	Opened
}

public static class CollectionsPageController
{
	public static CollectionItemCardState GetCollectionState(Building building)
	{
		CollectionItemData data;
		// Example: with an entry for "Mine" set to New, the mine reads New; any building without
		// an entry reads Locked.
		return ProfileAssistant.main.local_profile.collectionItems.TryGetValue(building.name, out data) ? data.State : CollectionItemCardState.Locked;
	}
}

public class CollectionChestGroup : MonoBehaviour
{
	public CollectionChestGroupInfo Info;
	public Image ColorizedBack;
	public Transform ParentForCards;

	public CollectionGroupState ShowChest(bool anyNew, string group)
	{
		CollectionChestGroupData data;
		return ProfileAssistant.main.local_profile.collectionGroups.TryGetValue(group, out data) ? data.State : CollectionGroupState.Locked;
	}
}

public class CollectionOnPageItem : MonoBehaviour
{
	public Building Building;
	public CollectionItemCardState State;

	public void Create(string key, Building building, CollectionItemCardState state)
	{
		Building = building;
		State = state;
	}

	// A New card counts as seen once it has been shown.
	public void CheckCardState(string key)
	{
		if (State == CollectionItemCardState.New)
		{
			// The indexer needs an entry under the building's name; a card created as New was read
			// from such an entry.
			ProfileAssistant.main.local_profile.collectionItems[Building.name].State = CollectionItemCardState.Opened;
		}
	}
}
