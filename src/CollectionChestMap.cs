/*
 * Component holding the group definitions that the chest controller reads from the current
 * location.
 */
using UnityEngine;
using UnityEngine.UI;

public class CollectionChestMap : MonoBehaviour
{
    public CollectionChestGroupInfo[] groups;
}
