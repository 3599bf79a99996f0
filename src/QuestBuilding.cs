/*
 * A quest building on the map that turns active once a level is reached and attaches its reward
 * prefab to the quest character's level. When purchased it hides itself, marks the quest character
 * done and opens levels up to OpenLevelsTo. Work is sequenced through MapEventAssistant events:
 * CheckState queues ShowQuestBuilding and PurchaseQuestBuilding, Purchase queues OpenLevels, and
 * each coroutine follows or removes its event after its camera move and animation. State changes
 * are mirrored into the profile's buildings entry keyed by the GameObject's name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class QuestBuilding : Building
{
	public string[] RewardLevels;
	public int OpenLevelsTo;
	public AltarBuilding QuestCharacter;

	public override void Initialize(bool needCreateObject = true)
	{
		base.Initialize(needCreateObject);

		// Rewards are parsed only when mState is not -1 and State is above zero. Colliders are set
		// from State either way.
		if (mState != -1 && State > 0)
		{
			ParseRewards(RewardLevels);
		}

		EnableColliders(State);
	}

	protected override void EnableColliders(int state)
	{
		// Colliders are on for every state except -1, including 0.
		EnableColliders(state != -1);
	}

	/// <summary>
	/// There are two independent checks, and both can fire in one call. The first activates a
	/// building in state 0 once its level is reached. The second queues the purchase when the
	/// profile marks it completed and its name is not in the session's ObjectsToCheck.
	/// </summary>
	public override void CheckState(int currentLevel, int lastOpenedLevel)
	{
		if (State == 0)
		{
			// With VisibleAfterActivate set, the visibility level is compared to currentLevel;
			// otherwise the activation level is compared to lastOpenedLevel. For example,
			// LevelToActivate.Number 5 activates at lastOpenedLevel 5 but not at 4.
			if (VisibleAfterActivate && LevelToVisible.Number <= currentLevel || !VisibleAfterActivate && LevelToActivate.Number <= lastOpenedLevel)
			{
				State = BuildingState.QuestNotDone;
				ProfileAssistant.main.RealLocalProfile.buildings[gameObject.name].State = State;
				ParseRewards(RewardLevels);

				MapEventAssistant.main.AddEvent(MapEventNames.ShowQuestBuilding, StartShowAnimation);
			}
		}

		if (State == BuildingState.QuestNotDone && ProfileAssistant.main.RealLocalProfile.buildings[gameObject.name].Completed && !SessionAssistant.main.ObjectsToCheck.Contains(gameObject.name))
		{
			MapEventAssistant.main.AddEvent(MapEventNames.PurchaseQuestBuilding, Purchase);
		}
	}

	private void StartShowAnimation()
	{
		// Falls back to the building's own transform when no AnchorCamera child exists, so the
		// camera always gets a target.
		Transform mapAnchor = ZXExtensions.FindDeepChild(transform, "AnchorCamera");

		if (!mapAnchor)
		{
			mapAnchor = transform;
		}

		LevelMap.main.GoToTarget(mapAnchor, -1f, (Transform tr) =>
		{
			StartCoroutine(StartShowAnimationCoroutine());
		});
	}

	/// <summary>
	/// The one-frame wait lets the Show trigger take effect before polling. The event is removed
	/// only after the animator leaves Show, so ShowQuestBuilding stays registered for the whole
	/// animation.
	/// </summary>
	private IEnumerator StartShowAnimationCoroutine()
	{
		SetAnimationTrigger(BuildingStateNames.Show);

		yield return new WaitForEndOfFrame();

		AnimatorStateInfo animatorState = mAnimator.GetCurrentAnimatorStateInfo(0);

		while (animatorState.IsName("Show"))
		{
			yield return 0;

			animatorState = mAnimator.GetCurrentAnimatorStateInfo(0);
		}

		MapEventAssistant.main.RemoveEvent(MapEventNames.ShowQuestBuilding);
	}

	/// <summary>
	/// Runs only while the quest is open. It finds the first level whose first stage matches the
	/// current map and the quest character's play path and number, then registers RewardPrefab on
	/// it under this GameObject's name. Nothing happens when no level matches or RewardPrefab is
	/// unset.
	/// </summary>
	protected override void ParseRewards(string[] rewardLevels)
	{
		if (State == BuildingState.QuestNotDone && QuestCharacter)
		{
			Level level = Level.all.Values.FirstOrDefault(x => x.FirstStageProfile.world == ProfileAssistant.main.local_profile.CurrentMap && x.FirstStageProfile.path == QuestCharacter.PlayLevelNumber.Path && x.FirstStageProfile.levelNumber == QuestCharacter.PlayLevelNumber.Number);

			if (level && RewardPrefab)
			{
				level.SetRewardPrefab(gameObject.name, RewardPrefab);
			}
		}
	}

	public override bool CanPurchase
	{
		get
		{
			return State == BuildingState.QuestNotDone;
		}
	}

	/// <summary>
	/// The profile is updated and levels are opened in the real profile immediately, while the
	/// visible opening runs later through the OpenLevels map event. A pending PurchaseQuestBuilding
	/// event is removed so the queued purchase does not fire a second time.
	/// </summary>
	public override void Purchase()
	{
		base.Purchase();

		SetAnimationTrigger(BuildingStateNames.Hide);

		State = BuildingState.NotActive;
		EnableColliders(State);

		ProfileAssistant.main.RealLocalProfile.buildings[gameObject.name].State = BuildingState.NotActive;

		if (QuestCharacter)
		{
			QuestCharacter.Done(false);
		}

		OpenLevelHelper openLevelHelper = GetComponent<OpenLevelHelper>();

		if (!openLevelHelper)
		{
			openLevelHelper = gameObject.AddComponent<OpenLevelHelper>();
		}

		openLevelHelper.OpenLevelsInRealProfile(OpenLevelsTo);

		MapEventAssistant.main.AddEvent(MapEventNames.OpenLevels, PurchaseEvent);


		if (MapEventAssistant.main.EventExists(MapEventNames.PurchaseQuestBuilding))
		{
			MapEventAssistant.main.RemoveEvent(MapEventNames.PurchaseQuestBuilding);
		}
	}

	private void PurchaseEvent()
	{
		StartCoroutine(PurchaseCorrotine());
	}

	/// <summary>
	/// After a 0.1 s delay, polls every frame until the animator leaves the Hide state. Only then
	/// is camera following stopped, the character's done animation played and levels opened.
	/// </summary>
	private IEnumerator PurchaseCorrotine()
	{
		Transform cameraAnchor = ZXExtensions.FindDeepChild(transform, "AnchorCamera");

		if (cameraAnchor)
		{
			LevelMap.main.GoToTarget(cameraAnchor, -1f, null, true);
		}

		yield return new WaitForSeconds(0.1f);

		while (true)
		{
			yield return 0;

			AnimatorStateInfo currentBaseState = mAnimator.GetCurrentAnimatorStateInfo(0);

			if (!currentBaseState.IsName("Hide"))
			{
				break;
			}
		}

		LevelMap.main.DisableMovingToTarget();

		if (QuestCharacter)
		{
			QuestCharacter.DoneAnimation();
		}

		OpenLevels();
		ActivateCounter();
	}

	private void PrepareOpenLevels()
	{
		OpenLevelHelper openLevelHelper = GetComponent<OpenLevelHelper>();

		if (!openLevelHelper)
		{
			openLevelHelper = gameObject.AddComponent<OpenLevelHelper>();
		}

		openLevelHelper.OpenLevelsInRealProfile(OpenLevelsTo);
	}

	private void OpenLevels()
	{
		OpenLevelHelper openLevelHelper = GetComponent<OpenLevelHelper>();

		if (!openLevelHelper)
		{
			openLevelHelper = gameObject.AddComponent<OpenLevelHelper>();
		}

		openLevelHelper.OpenLevels(OpenLevelsTo, mAnimator);
	}

	/// <summary>
	/// Opens levels one by one from last_open_level+1 to OpenLevelsTo, 0.3 s apart, rechecking
	/// every map building and focusing each main-path button. For example, last_open_level 7 and
	/// OpenLevelsTo 10 opens 8, 9 and 10; nothing changes when OpenLevelsTo is not above
	/// last_open_level.
	/// </summary>
	private IEnumerator OpenLevelsCoroutine()
	{
		int levelFrom = ProfileAssistant.main.local_profile.last_open_level;
		int levelTo = OpenLevelsTo;

		int levels = levelTo - levelFrom;

		if (levels <= 0)
		{
			yield break;
		}

		// last_open_level jumps to the target up front, so the per-step building checks receive
		// levelFrom + j explicitly instead of reading the profile.
		ProfileAssistant.main.local_profile.last_open_level = levelTo;

		Dictionary<int, List<LevelProfile>> worldLevels = Level.GetCurrentWorldLevels();
		List<LevelButton> levelButtons = LevelMap.main.levelButtons;

		int j = 1;

		yield return new WaitForSeconds(0.1f);

		List<Building> buildings = LevelMap.main.mapBuildings;

		while (levelFrom + j <= levelTo)
		{
			yield return new WaitForSeconds(0.3f);

			foreach (Building building in buildings)
			{
				building.CheckState(ProfileAssistant.main.local_profile.current_level, levelFrom + j);
			}

			LevelButton button = levelButtons.Find(x => x.path == 0 && x.levelNumber == levelFrom + j);
			j++;

			if (button)
			{
				button.Initialize();

				LevelMap.main.GoToTarget(button.transform, 2f);

				// For a main-path level that has sub-levels in the current world, its indexer
				// entry starts at the highest sub-level number.
				if (button.path == 0 && worldLevels.ContainsKey(button.levelNumber))
				{
					int start = worldLevels[button.levelNumber].Max(x => x.levelNumber);

					ProfileAssistant.main.local_profile.LastOpenLevelIndexer[button.levelNumber] = start;
				}
			}
		}

		yield return new WaitForSeconds(0.3f);

		// Global interaction is re-enabled in the camera callback, or immediately when no button
		// exists for the new current level.
		ProfileAssistant.main.local_profile.current_level++;

		LevelButton currLevelButton = levelButtons.Find(x => x.path == 0 && x.levelNumber == ProfileAssistant.main.local_profile.current_level);

		if (currLevelButton)
		{
			LevelMap.main.GoToTarget(currLevelButton.transform, -1f, (Transform tr) =>
			{
				LevelButton.ShowNextLevel();

				Building.CheckAllBuildingStates(ProfileAssistant.main.local_profile.current_level, ProfileAssistant.main.local_profile.last_open_level);

				ZXInteraction.SetGlobalInteraction(true);
			});
		}
		else
		{
			ZXInteraction.SetGlobalInteraction(true);
		}

		if (QuestCharacter)
		{
			QuestCharacter.Done(true);
		}

		ProfileAssistant.main.SaveUserInventory();
	}

	public override void OnClick()
	{
		Debug.Log("Quest Building OnClick");

		// With Shift held, a click only triggers Hide and skips all other handling.
		if (ControlAssistant.main.ShiftPressed)
		{
			SetAnimationTrigger(BuildingStateNames.Hide);
			return;
		}

		if (State == BuildingState.QuestNotDone)
		{
			ShowDialogCloud();
			ClickAnimation();
		}
		else if (State == BuildingState.QuestNotDone)
		{
			LevelMap.main.ZoomToValue(LevelMap.main.ZoomMiddle);
			LevelMap.main.GoToTarget(transform, -1f, (Transform tr) =>
			{
				UIAssistant.main.ShowPage("BuyBuilding");

				GameObject page = GameObject.Find("BuyBuildings");

				if (page)
				{
					BuildingPurchaser purchaser = page.GetComponent<BuildingPurchaser>();
					purchaser.SetBuilding(this);
				}
			});
		}
	}

	/// <summary>
	/// The Click trigger is set only from a state tagged Idle, so clicks during other animations do
	/// nothing.
	/// </summary>
	private void ClickAnimation()
	{
		AnimatorStateInfo animatorState = mAnimator.GetCurrentAnimatorStateInfo(0);

		if (animatorState.IsTag("Idle"))
		{
			mAnimator.SetTrigger("Click");
		}
	}

	/// <summary>
	/// After the dialog closes, the camera moves to the quest character and plays a map effect at
	/// its PivotPoint child, or at its own position when there is none.
	/// </summary>
	protected override void DialogCloudWasHidden(DialogCloud dialog)
	{
		base.DialogCloudWasHidden(dialog);

		if (QuestCharacter)
		{
			LevelMap.main.GoToTarget(QuestCharacter.transform, -1, ComeToCharacter);
		}
	}

	private void ComeToCharacter(Transform target)
	{
		Transform pivotPoint = ZXExtensions.FindDeepChild(target, "PivotPoint");

		if (pivotPoint)
		{
			target = pivotPoint;
		}

		TaskEffect.ShowMapEffect(target.position, 2f);
	}

	/// <summary>
	/// Left empty so quest buildings queue no reward dialog cloud event.
	/// </summary>
	public override void AddEvent_ShowRewardDialogCloud()
	{
	}

	public override bool IsBuildingScenarioDone()
	{
		// Only NotActive, the state Purchase sets, counts as done.
		if (State == BuildingState.NotActive)
		{
			return true;
		}

		return false;
	}
}
