/*
 * Pairs a reward's UI prefab with its map prefab.
 */
using UnityEngine;

public class RewardPrefab : MonoBehaviour
{
    public RectTransform UIPrefab;
	public Transform MapPrefab;
}
