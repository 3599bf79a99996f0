/*
 * Builds the collection chest screen from the group definitions on the current location's
 * CollectionChestMap. For each group it spawns a panel, fills it with one card per building whose
 * CollectionChest attribute matches the group name, and asks the panel for the group's state.
 * Panels are then reordered by that state. Enabling also clears the chest notification counter and
 * saves collections. Disabling destroys the spawned panels so the next enable starts from an empty
 * parent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class CollectionChestController : MonoBehaviour
{
    public static string CollectionKey = "CollectionChest";
    
    [HideInInspector] public CollectionChestGroupInfo[] groups;

    public GameObject GroupItemPrefab;

    public GameObject CardPrefab;
    public Transform ParentForGroups;

    private void OnEnable()
    {
        // Groups are re-read on every enable, so changes to the current location's map show up the
        // next time the screen opens.
        groups = LevelMap.main.CurrentLocation.GetComponent<CollectionChestMap>().groups;

        CreateContent();

        ClearNotificationCounter(NotificationCounterNames.CollectionsChest);

        UserProfileUtils.WriteProfileCollectionsOnDevice(true);
    }

    private void OnDisable()
    {
        // Unity defers Destroy to the end of the frame, so the children still count during this
        // loop.
        foreach (Transform g in ParentForGroups)
        {
            Destroy(g.gameObject);
        }
    }

    public void CreateContent()
    {
        List<CollectionGroupState> groupStates = new List<CollectionGroupState>();
        // Filled in step with groupStates, so the same index refers to the same group in both
        // lists.
        List<GameObject> list = new List<GameObject>();

        foreach (var grp in groups)
        {
            var buildings = Building.GetBuildingListByAttributeName(CollectionKey, grp.GroupName);
            var newObject = Instantiate(GroupItemPrefab, Vector3.zero, Quaternion.identity, ParentForGroups);
            list.Add(newObject);
            var item = newObject.GetComponent<CollectionChestGroup>();
            item.Info = grp;
            item.ColorizedBack.color = grp.BackColor;
            item.ColorizedBack.sprite = grp.BackSprite;

            var parentForItems = item.ParentForCards;

            var anyNew = false;
            foreach (var b in buildings)
            {
                var state = CollectionsPageController.GetCollectionState(b);
                CreateCollectionItem(parentForItems, b, state);
                // One New card is enough to mark the whole group as having new content.
                if (state == CollectionItemCardState.New) { anyNew = true; }
            }

            // ShowChest decides the group's state from its new-card flag and its name.
            var groupState = item.ShowChest(anyNew, grp.GroupName);
            groupStates.Add(groupState);
        }

        var i = 0;

        // Done panels move to the end and Unlocked panels to the front, in group order. For groups
        // A (Done), B (Unlocked), C (other), the order goes A,B,C to B,C,A to B,C,A.
        foreach (var grp in groups)
        {
            var state = groupStates[i];
            var go = list[i];
            switch (state)
            {
                case CollectionGroupState.Done:
                    go.transform.SetSiblingIndex(go.transform.parent.childCount - 1);
                    break;
                case CollectionGroupState.Unlocked:
                    go.transform.SetSiblingIndex(0);
                    break;
                default:
                    break;
            }
            i++;
        }
    }

    private void CreateCollectionItem(Transform gridTransform, Building baseObj, CollectionItemCardState state)
    {
        if (baseObj == null) { Debug.Log("CreateCollectionItem>> baseObj NULL!!!!!!!!!!!!!"); }
        var newObject = Instantiate(CardPrefab, Vector3.zero, Quaternion.identity, gridTransform);
        var item = newObject.GetComponent<CollectionOnPageItem>();
        item.Create(CollectionKey, baseObj, state);
        item.CheckCardState(CollectionKey);            
    }

    /// <summary>
    /// Only a counter of exactly 1 is set to -1, saved and refreshed on every counter. Any other
    /// value is left as it is.
    /// </summary>
    public static void ClearNotificationCounter(NotificationCounterNames notifName)
    {
        var ncount = ProfileAssistant.main.local_profile.WorldNotificationCounters[notifName];
        if (ncount == 1)
        {
            ProfileAssistant.main.local_profile.WorldNotificationCounters[notifName] = -1;
            UserProfileUtils.WriteElementStates(true);
            NotificationCounter.RefreshAll();
        }
    }
}
