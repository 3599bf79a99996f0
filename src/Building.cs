/*
 * The base building keeps its state as a number stored in the profile's buildings dictionary,
 * keyed by the GameObject's name. The call order is Awake, which caches the Animator, then
 * Initialize, which loads or creates the record, then CheckState, which moves a hidden building to
 * Shown once its activating level is open. Colliders are on only for a positive state. Clicks pass
 * through only while global interaction is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// 0 is hidden and -1 is no record, so every state here is positive.
public static class BuildingState
{
	public const int Shown = 1;
	public const int QuestNotDone = 2;
	public const int LevelNotCompleted = 3;
	public const int NotActive = 4;
}

public static class BuildingStateNames
{
	public const string Show = "Show";
	public const string Hide = "Hide";
}

[Serializable]
public class BuildingAttribute
{
	public string Key;
	public string Value;
}

public class Building : MonoBehaviour
{
	public bool VisibleAfterActivate;
	public LevelNumberInfo LevelToVisible;
	public LevelNumberInfo LevelToActivate;
	public RewardPrefab RewardPrefab;
	public BuildingAttribute[] Attributes = new BuildingAttribute[0];

	/// <summary>
	/// Stays -1 when Initialize finds no record and is told not to create one.
	/// </summary>
	protected int mState = -1;
	protected Animator mAnimator;

	public int State
	{
		get { return mState; }
		set { mState = value; }
	}

	private void Awake()
	{
		mAnimator = GetComponent<Animator>();
	}

	public virtual void Initialize(bool needCreateObject = true)
	{
		Dictionary<string, BuildingInfo> buildings = ProfileAssistant.main.RealLocalProfile.buildings;

		if (buildings.ContainsKey(name))
		{
			mState = buildings[name].State;
		}
		else if (needCreateObject)
		{
			buildings[name] = new BuildingInfo();
			// A new record starts at state 0, so the building stays hidden until CheckState runs.
			mState = 0;
		}

		EnableColliders(State);
	}

	protected virtual void EnableColliders(int state)
	{
		// Both 0 (hidden) and -1 (no record) turn the colliders off.
		EnableColliders(state > 0);
	}

	protected void EnableColliders(bool enable)
	{
		foreach (Collider2D collider in GetComponentsInChildren<Collider2D>(true))
		{
			collider.enabled = enable;
		}
	}

	public virtual void CheckState(int currentLevel, int lastOpenedLevel)
	{
		// Example: with LevelToActivate 2 and lastOpenedLevel 2 the building becomes Shown. Only
		// state 0 moves, so -1 and states already set stay as they are.
		if (State == 0 && LevelToActivate.Number <= lastOpenedLevel)
		{
			State = BuildingState.Shown;
			// The new state is written back to the profile so that the next Initialize restores
			// it.
			ProfileAssistant.main.RealLocalProfile.buildings[name].State = State;
			EnableColliders(State);
			SetAnimationTrigger(BuildingStateNames.Show);
		}
	}

	public void SetAnimationTrigger(string trigger)
	{
		mAnimator.SetTrigger(trigger);
	}

	protected virtual void ParseRewards(string[] rewardLevels)
	{
		foreach (string level in rewardLevels)
		{
			// The Level.all indexer throws for a level name that has no entry.
			Level.all[level].SetRewardPrefab(name, RewardPrefab);
		}
	}

	public virtual bool CanPurchase
	{
		get
		{
			return State == BuildingState.Shown;
		}
	}

	// Clicks stay off until the purchase has played out (OpenLevelHelper turns them on again).
	public virtual void Purchase()
	{
		ZXInteraction.SetGlobalInteraction(false);
	}

	private void OnMouseUpAsButton()
	{
		// While Purchase or a tutorial lock has interaction off, clicks do nothing.
		if (ZXInteraction.GlobalInteraction)
		{
			OnClick();
		}
	}

	public virtual void OnClick()
	{
		Debug.Log(name + " OnClick");
	}

	protected void ShowDialogCloud()
	{
		// Takes the first DialogCloud, including inactive ones; there must be at least one.
		GetComponentsInChildren<DialogCloud>(true)[0].Show(DialogCloudWasHidden);
	}

	protected virtual void DialogCloudWasHidden(DialogCloud dialog)
	{
		dialog.gameObject.SetActive(false);
	}

	public virtual void AddEvent_ShowRewardDialogCloud()
	{
	}

	public virtual bool IsBuildingScenarioDone()
	{
		return State > 0;
	}

	public void ActivateCounter()
	{
		transform.FindDeepChild("Counter").gameObject.SetActive(true);
	}

	public string GetBuildTypeByKey(string key)
	{
		// Returns null when no attribute has the key; with duplicate keys the first one wins.
		return Attributes.FirstOrDefault(x => x.Key == key)?.Value;
	}

	public static List<Building> GetBuildingListByAttributeName(string key, string value)
	{
		// A building without the key yields null, so asking for a null value matches every such
		// building.
		return LevelMap.main.mapBuildings.FindAll(x => x.GetBuildTypeByKey(key) == value);
	}

	public static void CheckAllBuildingStates(int currentLevel, int lastOpenedLevel)
	{
		foreach (Building building in LevelMap.main.mapBuildings)
		{
			building.CheckState(currentLevel, lastOpenedLevel);
		}
	}
}
