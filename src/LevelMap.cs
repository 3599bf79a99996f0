/*
 * The level map registers itself and, on Start, opens level buttons up to the profile's last open
 * level, then initializes and checks every building. The camera jumps by setting CameraPosition
 * and can keep following a target in Update. OpenLevelHelper raises the last open level, waits for
 * an animator to go idle and opens the remaining buttons one by one. It then re-enables
 * interaction and removes the OpenLevels event, which starts the next queued map event.
 * UIAssistant switches pages and keeps a history of them, while CPanel.uiAnimation counts pages
 * that are mid-transition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LevelMap : MonoBehaviour
{
	public static LevelMap main;

	public GameObject CurrentLocation;
	public List<LevelButton> levelButtons = new List<LevelButton>();
	public List<Building> mapBuildings = new List<Building>();
	public float ZoomMiddle = 5f;
	public float Zoom;
	public Vector3 CameraPosition;
	public Transform FollowTarget;

	private void Awake()
	{
		main = this;
	}

	private void Start()
	{
		foreach (LevelButton button in levelButtons)
		{
			button.Initialize();
		}

		foreach (Building building in mapBuildings)
		{
			building.Initialize();
		}

		// Runs after the Initialize calls, because CheckState writes into profile records that
		// Initialize creates.
		Building.CheckAllBuildingStates(ProfileAssistant.main.local_profile.current_level, ProfileAssistant.main.local_profile.last_open_level);
	}

	private void Update()
	{
		if (FollowTarget)
		{
			CameraPosition = FollowTarget.position;
		}
	}

	public void GoToTarget(Transform target, float duration, Action<Transform> onArrive = null, bool follow = false)
	{
		// The camera position changes at once, and onArrive is called before this method returns.
		CameraPosition = target.position;
		FollowTarget = follow ? target : null;

		if (onArrive != null)
		{
			onArrive(target);
		}
	}

	public void DisableMovingToTarget()
	{
		FollowTarget = null;
	}

	public void ZoomToValue(float value)
	{
		Zoom = value;
	}
}

public class LevelProfile
{
	public int world;
	public int path;
	public int levelNumber;
}

// A level of a map; a side path's path is the number of the level it branches from.
public class Level : UnityEngine.Object
{
	public static Dictionary<string, Level> all = new Dictionary<string, Level>();

	public LevelProfile FirstStageProfile;
	public Dictionary<string, RewardPrefab> RewardPrefabs = new Dictionary<string, RewardPrefab>();

	public void SetRewardPrefab(string buildingName, RewardPrefab rewardPrefab)
	{
		RewardPrefabs[buildingName] = rewardPrefab;
	}

	public static Dictionary<int, List<LevelProfile>> GetCurrentWorldLevels()
	{
		// Keeps only the current map's side-path levels and groups them by path; for example, two
		// levels with path 3 form the list under key 3. Path 0 is left out.
		return all.Values.Select(x => x.FirstStageProfile).Where(x => x.world == ProfileAssistant.main.local_profile.CurrentMap && x.path != 0).GroupBy(x => x.path).ToDictionary(x => x.Key, x => x.ToList());
	}
}

public class LevelButton : MonoBehaviour
{
	public int path;
	public int levelNumber;
	public bool IsOpen;

	public void Initialize()
	{
		// Example: with last_open_level 2, buttons 1 and 2 are open and 3 to 5 are closed.
		IsOpen = levelNumber <= ProfileAssistant.main.local_profile.last_open_level;
	}

	public static void ShowNextLevel()
	{
		LevelMap.main.levelButtons.ForEach(x => x.Initialize());
	}
}

public class OpenLevelHelper : MonoBehaviour
{
	public void OpenLevelsInRealProfile(int levelTo)
	{
		UserProfile profile = ProfileAssistant.main.RealLocalProfile;
		// Never lowers the value: with 2 stored, levelTo 4 gives 4 and levelTo 1 leaves 2.
		profile.last_open_level = Math.Max(profile.last_open_level, levelTo);
		ProfileAssistant.main.SaveUserInventory();
	}

	public void OpenLevels(int levelTo, Animator animator)
	{
		StartCoroutine(OpenLevelsCoroutine(levelTo, animator));
	}

	private IEnumerator OpenLevelsCoroutine(int levelTo, Animator animator)
	{
		// Checks once per frame until layer 0's current state carries the "Idle" tag.
		while (!animator.GetCurrentAnimatorStateInfo(0).IsTag("Idle"))
		{
			yield return 0;
		}

		// The profile already holds the new levels, so the buttons still closed are the ones to open.
		foreach (LevelButton button in LevelMap.main.levelButtons.FindAll(x => x.path == 0 && !x.IsOpen && x.levelNumber <= levelTo))
		{
			yield return new WaitForSeconds(0.3f);

			// Each button's own number is passed as the last opened level, so buildings appear
			// level by level. For example, levels 3 and then 4 each open 0.3 seconds apart.
			Building.CheckAllBuildingStates(ProfileAssistant.main.local_profile.current_level, button.levelNumber);
			button.Initialize();
			LevelMap.main.GoToTarget(button.transform, 2f);
		}

		// Turns back on the interaction that Building.Purchase switched off.
		ZXInteraction.SetGlobalInteraction(true);
		MapEventAssistant.main.RemoveEvent(MapEventNames.OpenLevels);
	}
}

// Map events run one at a time in the order added; the head stays until RemoveEvent removes it.
public class MapEventAssistant : MonoBehaviour
{
	public static MapEventAssistant main;

	private List<KeyValuePair<MapEventNames, Action>> events = new List<KeyValuePair<MapEventNames, Action>>();

	private void Awake()
	{
		main = this;
	}

	public void AddEvent(MapEventNames name, Action action)
	{
		events.Add(new KeyValuePair<MapEventNames, Action>(name, action));

		// Only an event added to an empty queue runs at once; later ones wait until the head is
		// removed.
		if (events.Count == 1)
		{
			action();
		}
	}

	// Drops every event of that name; when the head goes, the next one runs.
	public void RemoveEvent(MapEventNames name)
	{
		// On an empty list, head is the enum's default, and the Count check below then prevents
		// any call.
		MapEventNames head = events.FirstOrDefault().Key;
		events.RemoveAll(x => x.Key == name);

		// Removing only waiting events starts nothing; the next event runs only when the head
		// itself was removed.
		if (head == name && events.Count > 0)
		{
			events[0].Value();
		}
	}

	public bool EventExists(MapEventNames name)
	{
		return events.Exists(x => x.Key == name);
	}
}

public class UIAssistant : MonoBehaviour
{
	public static UIAssistant main;

	public CPanel CurrentPage;
	private List<CPanel> history = new List<CPanel>();

	private void Awake()
	{
		main = this;
	}

	public void ShowPage(string name)
	{
		// ShowPreviousPage pops this history, and Last throws when the history is empty.
		history.Add(CurrentPage);
		Show(GetComponentsInChildren<CPanel>(true).First(x => x.name == name));
	}

	public void ShowPreviousPage()
	{
		CPanel page = history.Last();
		history.RemoveAt(history.Count - 1);
		Show(page);
	}

	private void Show(CPanel page)
	{
		CurrentPage.gameObject.SetActive(false);
		CurrentPage = page;
		page.gameObject.SetActive(true);
		// The transition keeps uiAnimation raised for exactly one frame.
		StartCoroutine(Transition());
	}

	private IEnumerator Transition()
	{
		CPanel.uiAnimation++;
		yield return null;
		CPanel.uiAnimation--;
	}
}

public class CPanel : MonoBehaviour
{
	// Pages in their show or hide transition.
	public static int uiAnimation;
}
