/*
 * Map tutorials are queued by type. Each step looks up its MapTutorData, finds the target either
 * by transform or by object name, and prefers a "TargetPoint" child as the spot for the window to
 * follow. A step moves the target's renderers to their tutorial sorting layers and restores them
 * when the next step begins. It also locks all clicks for the step's delay. Tutorials the player
 * has seen are recorded in the profile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum MapTutorialType
{
	CharacterTutorial,
	MineTutorial,
	BuildingTutorial
}

[Serializable]
public class SortingUILayerForObject
{
	public Renderer target;
	public string sortingLayerName;
}

[Serializable]
public class MapTutorData
{
	public MapTutorialType tutorName;
	public string tutorTargetObjName;
	public Transform tutorTargetObjTransform;
	public List<SortingUILayerForObject> sortingLayersDuringTutorSet = new List<SortingUILayerForObject>();
	public List<SortingUILayerForObject> sortingLayersAfterTutorSet = new List<SortingUILayerForObject>();
	public float ClickAbilityDelay;
}

public class MapScenarioActionBase
{
	public MapTutorData data;
	public GameObject tutorWin;
	public GameObject targetObj;
	public GameObject targetPoint;

	public void ChangeClickableZone()
	{
		data.sortingLayersDuringTutorSet.ForEach(x => x.target.sortingLayerName = x.sortingLayerName);
	}

	public void ReturnClickableZone()
	{
		data.sortingLayersAfterTutorSet.ForEach(x => x.target.sortingLayerName = x.sortingLayerName);
	}
}

public class MapTutMirrTransform : MonoBehaviour
{
	public Transform sourceObj;

	private void Update()
	{
		if (sourceObj)
		{
			transform.position = sourceObj.position;
		}
	}
}

// Plays map tutorials one after another; a step ends when the player taps the tutorial window.
public class MapCutScene : MonoBehaviour
{
	public static MapCutScene main;
	public static bool isPlaying;

	public bool TurnOn = true;
	public GameObject tutorWin;
	public List<MapTutorData> mapTutorDataList = new List<MapTutorData>();
	public MapScenarioActionBase ActiveScenario;

	private Queue<MapTutorialType> scenario = new Queue<MapTutorialType>();

	private void Awake()
	{
		main = this;
	}

	public bool IsDeactivated(MapTutorialType type)
	{
		return ProfileAssistant.main.local_profile.seenTutorials.Contains(type);
	}

	public void DeactivateTutorial(MapTutorialType type)
	{
		ProfileAssistant.main.local_profile.seenTutorials.Add(type);
		ProfileAssistant.main.SaveUserInventory();
	}

	public void PlayScenario(List<MapTutorialType> list)
	{
		// An empty list starts nothing and leaves isPlaying as it was.
		if (list.Count > 0)
		{
			scenario = new Queue<MapTutorialType>(list);
			isPlaying = true;
			NextStep();
		}
	}

	// The tutorial window's button.
	public void NextStep()
	{
		if (ActiveScenario != null)
		{
			// Restores the previous target's sorting layers before the next target changes its
			// own.
			ActiveScenario.ReturnClickableZone();
		}

		if (scenario.Count == 0)
		{
			ActiveScenario = null;
			isPlaying = false;
			tutorWin.SetActive(false);
			return;
		}

		MapTutorialType type = scenario.Dequeue();
		// Each queued type needs an entry in mapTutorDataList, because the lines after it read the
		// found data.
		MapTutorData data = mapTutorDataList.Find(x => x.tutorName == type);
		ActiveScenario = new MapScenarioActionBase { data = data, tutorWin = tutorWin };
		// A set transform takes priority; otherwise GameObject.Find searches active objects by
		// name.
		ActiveScenario.targetObj = data.tutorTargetObjTransform ? data.tutorTargetObjTransform.gameObject : GameObject.Find(data.tutorTargetObjName);
		FindTargetPoint(ActiveScenario);

		tutorWin.SetActive(true);
		// The window follows the target point when there is one, and the target itself otherwise.
		tutorWin.GetComponent<MapTutMirrTransform>().sourceObj = (ActiveScenario.targetPoint ? ActiveScenario.targetPoint : ActiveScenario.targetObj).transform;
		ActiveScenario.ChangeClickableZone();
		// With the 0.5-second delay set in Scene, clicks are ignored for half a second after each
		// step appears.
		LockAllInteractionOnTime(data.ClickAbilityDelay);
	}

	public void FindTargetPoint(MapScenarioActionBase action)
	{
		Transform point = action.targetObj.transform.FindDeepChild("TargetPoint");
		action.targetPoint = point ? point.gameObject : null;
	}

	public static void LockAllInteractionOnTime(float seconds)
	{
		ZXInteraction.SetGlobalInteraction(false);
		main.StartCoroutine(UnlockInteraction(seconds));
	}

	private static IEnumerator UnlockInteraction(float seconds)
	{
		yield return new WaitForSeconds(seconds);

		ZXInteraction.SetGlobalInteraction(true);
	}
}
