/*
 * Binds the map tutorial entries held by this component to the cutscene system. When enabled, a
 * MEC coroutine finds the entries whose type matches the active scenario's tutorial name. It gives
 * the scenario its target object and sorting layers, points the mirror component at the target,
 * and locks input for the scenario's delay. The opening routines first wait until no scenario is
 * playing. They then run Check over the chosen entries and pass the collected types to
 * PlayScenario. The shared active flag is cleared before those checks, so PlanToRun adds either
 * every chosen entry or none.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using MEC;
using static MapCutScene;

public class CallMapTutorial : MonoBehaviour
{
	/// <summary>
	/// When set, Enabling skips the half-second wait and opens all entries once the scenario
	/// binding is done.
	/// </summary>
	public bool showOnStart;

	[SerializeField]
	public CallMapTutorialSet[] tutorialArray;

	/// <summary>
	/// Cleared by each opening routine and set by Check when any examined entry is not yet
	/// deactivated.
	/// </summary>
	bool active;

	#region Start

	void OnEnable()
	{
		Timing.RunCoroutine(Enabling(MapCutScene.main.ActiveScenario));
	}
	/// <summary>
	/// Receives the scenario captured in OnEnable; when none was active yet, it is read again after
	/// the wait.
	/// </summary>
	IEnumerator<float> Enabling(MapScenarioActionBase scenario)
	{
		DebugHelper.LogFormat(DebugName.MapTutorials, "CallMapTutorial/Enabling/begin - ActiveScenario ={0}", MapCutScene.main.ActiveScenario);
		//show on start Request
		if (MapCutScene.isPlaying && scenario == null && !showOnStart)
		{
			// if there is no current scenario and show by request, give time to open a new event before searching for a tutor
			yield return Timing.WaitForSeconds(0.5f);
			scenario = MapCutScene.main.ActiveScenario;
		}

		if(MapCutScene.isPlaying && scenario!=null)
		{
			foreach (var tutorItem in tutorialArray)
			{
				// Every matching entry is processed, so with duplicate types the last match
				// decides the scenario's target and layers.
				if (scenario.data.tutorName == tutorItem.tutorialType)
				{
					MapCutScene.main.ActiveScenario.ReturnClickableZone();

					var mirr = scenario.tutorWin.GetComponent<MapTutMirrTransform>();

					if (tutorItem.targetObject != null)
					{
						scenario.targetObj	= tutorItem.targetObject.gameObject;

						scenario.targetObj.SetActive(false);// hack for update position UI
						// Waits one frame while the target is inactive, so it is re-enabled on the
						// next frame before the target point is searched.
						yield return 0f;

						scenario.targetObj.SetActive(true); // hack for update position UI

						DebugHelper.Log(DebugName.MapTutorials, "# target!=null : CMT >> OnEnable scenario.targetObj.Name = " + scenario.targetObj.name);
						MapCutScene.main.FindTargetPoint(scenario);
					}
					else
					{
						DebugHelper.Log(DebugName.MapTutorials, "# need find target AGAIN : CMT >> OnEnable transform.go.Name = " + transform.gameObject.name);
						yield return 0f;
						// With no serialized target, the name from the scenario data is searched
						// among this object's descendants first, then scene-wide.
						var tr = transform.FindDeepChild(scenario.data.tutorTargetObjName);
						if (tr == null)
						{
							tr = GameObject.Find(scenario.data.tutorTargetObjName).transform;
						}

						scenario.targetObj = tr.gameObject;
						MapCutScene.main.FindTargetPoint(scenario);
					}

					scenario.data.sortingLayersDuringTutorSet = tutorItem.sortingLayersDuringTutorSet;
					scenario.data.sortingLayersAfterTutorSet = tutorItem.sortingLayersAfterTutorSet;

					// Prefers the point found by FindTargetPoint, falls back to the target object,
					// and otherwise uses null.
					mirr.sourceObj = scenario.targetPoint != null ? scenario.targetPoint.transform : scenario.targetObj != null ? scenario.targetObj.transform : null;

					DebugHelper.LogFormat(DebugName.MapTutorials, "CallMapTutorial/Enabling/end - индикатор - ActiveScenario ={0}", MapCutScene.main.ActiveScenario);
					LockAllInteractionOnTime(scenario.data.ClickAbilityDelay);
					MapCutScene.main.ActiveScenario.ChangeClickableZone();
				}
			}
		}

		// Runs whether or not an entry matched the scenario.
		if (showOnStart)
		{
			OpenMapObjTutorial();
		}
	}

	#endregion

	#region Public methods

	/// <summary>
	/// An index of -1 means all entries, and any other value plays only that entry.
	/// </summary>
	public void OpenMapObjTutorial(int index = -1)
	{
		StartCoroutine(OpenMapObjTutorialRoutine(index));
	}

	public void OpenMapObjTutorCustomSequence(List<int> tutorialSequenceIndexes)
	{
		Timing.RunCoroutine(OpenMapObjTutorSequenceRoutine(tutorialSequenceIndexes));
	}

	#endregion

	#region Private methods

	IEnumerator<float> OpenMapObjTutorSequenceRoutine(List<int> tutorialSequenceIndexes)
	{
		if (tutorialSequenceIndexes.Count == 0)
		{
			DebugHelper.LogError(DebugName.MapTutorials, "Params in OpenMapObjTutorCustomSequence is invalid: tutorialSequenceIndexes.Count == 0");
			yield break;
		}

		// Polled once per frame so the new list does not start over the scenario that is still
		// playing.
		while (MapCutScene.isPlaying)
		{
			yield return 0f;//wait for play new scenario			
		}

		active = false;

		var list = new List<MapTutorialType>();

		// Every index is checked before any is planned, so a single unseen entry makes the whole
		// sequence play. For example, with [0, 2], where 0 was seen and 2 was not, active becomes
		// true and both types are queued.
		foreach (var i in tutorialSequenceIndexes)
		{
			Check(tutorialArray[i]);
		}

		if (active)
		{
			foreach (var i in tutorialSequenceIndexes)
			{
				PlanToRun(list, tutorialArray[i]);
			}
			MapCutScene.main.PlayScenario(list);
		}
	}

	IEnumerator OpenMapObjTutorialRoutine(int index)
	{
		while (MapCutScene.isPlaying)
		{
			yield return 0;//wait for play new scenario			
		}

		active = false;
		var list = new List<MapTutorialType>();

		if (index == -1)
		{
			foreach (var tutorItem in tutorialArray)
			{
				Check(tutorItem);
			}

			if (active)
			{
				foreach (var tutorItem in tutorialArray)
				{
					PlanToRun(list, tutorItem);
				}
				MapCutScene.main.PlayScenario(list);
			}
		}
		else
		{
			// A single index is played even when it was already seen.
			var tutorItem = tutorialArray[index];
			// Still run for its side effects: it marks the entry deactivated when saveable and
			// copies its target and layers into the tutor data.
			Check(tutorItem);
			list.Add(tutorItem.tutorialType);
			MapCutScene.main.PlayScenario(list);
		}
	}

	/// <summary>
	/// Acts only on types not yet deactivated. An entry with canSave off stays showable next time.
	/// Its target and layers are written into the matching entry of the shared mapTutorDataList.
	/// </summary>
	void Check(CallMapTutorialSet tutorial)
	{ 
		if (!MapCutScene.main.IsDeactivated(tutorial.tutorialType))
		{
			if (tutorial.canSave)
			{
				MapCutScene.main.DeactivateTutorial(tutorial.tutorialType);
			}

			var data = MapCutScene.main.mapTutorDataList.Find(x => x.tutorName == tutorial.tutorialType);
			data.tutorTargetObjTransform = tutorial.targetObject;
			data.sortingLayersDuringTutorSet = tutorial.sortingLayersDuringTutorSet;
			data.sortingLayersAfterTutorSet = tutorial.sortingLayersAfterTutorSet;

			active = true;
		}
	}

	void PlanToRun(List<MapTutorialType> list, CallMapTutorialSet tutorialItem)
	{
		if (active)
		{
			list.Add(tutorialItem.tutorialType);
		}
	}

	/// <summary>
	/// Returns false when the cutscene system is off. With -1 it needs every entry to be unseen,
	/// while the all-entries open plays if any one is unseen.
	/// </summary>
	public bool CanShowTutorial(int index = -1)
	{
		if (!MapCutScene.main.TurnOn)
		{
			return false;
		}

		if (index == -1)
		{
			foreach (var tutorItem in tutorialArray)
			{
				if (MapCutScene.main.IsDeactivated(tutorItem.tutorialType))
				{
					return false;
				}
			}
		}
		else
		{
			var tutorItem = tutorialArray[index];
			if (MapCutScene.main.IsDeactivated(tutorItem.tutorialType))
			{
				return false;
			}
		}
		return true;
	}

	public bool ContainsType(MapTutorialType type)
	{
		return tutorialArray.Any(x => x.tutorialType == type);
	}

	#endregion

	/// <summary>
	/// Per-entry inspector data, where canSave defaults to true so that an entry is recorded as
	/// seen when it is first checked.
	/// </summary>
	[Serializable]
	public class CallMapTutorialSet
	{
		public MapTutorialType tutorialType;
		public Transform targetObject;
		public List<SortingUILayerForObject> sortingLayersDuringTutorSet;
		public List<SortingUILayerForObject> sortingLayersAfterTutorSet;
		public bool canSave = true;
	}
}
