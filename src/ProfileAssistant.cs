/*
 * Keeps the player's profile in memory and on disk: ProfileAssistant loads it in Awake and
 * publishes itself as the static main, through which the counters, AchievAssistant and
 * OpenLevelBuilding reach the inventory and other records. Every save rewrites the whole profile
 * through WriteLocalProfileOnDevice, so main must be set before any save or counter refresh. The
 * counters redraw from the profile when enabled or through RefreshAll.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using TMPro;
using UnityEngine;

public class ProfileAssistant : MonoBehaviour
{
	public static ProfileAssistant main;

	public UserProfile RealLocalProfile;

	public UserProfile local_profile
	{
		get { return RealLocalProfile; }
	}

	private void Awake()
	{
		main = this;
		// A missing file gives a new UserProfile, so a first run starts with an empty inventory.
		RealLocalProfile = UserProfileUtils.ReadLocalProfileFromDevice();
	}

	public void SaveUserInventory()
	{
		UserProfileUtils.WriteLocalProfileOnDevice();
	}
}

public class UserProfile
{
	public string name;
	public int CurrentMap;
	public int last_open_level;
	public int current_level;
	public bool FirstTraveling;
	public Dictionary<string, int> inventory = new Dictionary<string, int>();
	public Dictionary<string, BuildingInfo> buildings = new Dictionary<string, BuildingInfo>();
	/// <summary>
	/// The CollectionsChest entry at 0 lets NotificationCounter's indexer lookup, which throws on a
	/// missing key, work on a new profile.
	/// </summary>
	public Dictionary<NotificationCounterNames, int> WorldNotificationCounters = new Dictionary<NotificationCounterNames, int> { { NotificationCounterNames.CollectionsChest, 0 } };
	public Dictionary<int, int> LastOpenLevelIndexer = new Dictionary<int, int>();
	public Dictionary<string, CollectionItemData> collectionItems = new Dictionary<string, CollectionItemData>();
	public Dictionary<string, CollectionChestGroupData> collectionGroups = new Dictionary<string, CollectionChestGroupData>();
	public List<MapTutorialType> seenTutorials = new List<MapTutorialType>();
	public Dictionary<string, int> achievements = new Dictionary<string, int>();

	public int this[string itemID]
	{
		// Reading an item never stored gives 0 without adding it; writing adds or overwrites, so
		// p["Wood"] += 5 on an empty inventory stores 5.
		get { return inventory.TryGetValue(itemID, out int count) ? count : 0; }
		set { inventory[itemID] = value; }
	}
}

// The profile is one JSON file under Application.persistentDataPath.
public static class UserProfileUtils
{
	/// <summary>
	/// UserProfile keeps its data in public fields, which System.Text.Json skips unless
	/// IncludeFields is set.
	/// </summary>
	private static JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

	private static string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, "profile.json"); }
	}

	public static void WriteLocalProfileOnDevice()
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(FilePath, JsonSerializer.Serialize(ProfileAssistant.main.RealLocalProfile, options));
	}

	public static void WriteProfileCollectionsOnDevice(bool force)
	{
		WriteLocalProfileOnDevice();
	}

	public static void WriteElementStates(bool force)
	{
		WriteLocalProfileOnDevice();
	}

	public static UserProfile ReadLocalProfileFromDevice()
	{
		// Invalid JSON in the file makes Deserialize throw a JsonException rather than fall back
		// to a new profile.
		return File.Exists(FilePath) ? JsonSerializer.Deserialize<UserProfile>(File.ReadAllText(FilePath), options) : new UserProfile();
	}
}

[Serializable]
public class InventoryItemInfo
{
	public string ItemID;
	public int Count;
}

[Serializable]
public class InventoryPrefabItemInfo : InventoryItemInfo
{
	public string ContentName;
}

[Serializable]
public class LevelNumberInfo : ICloneable
{
	public int Path;
	public int Number;

	public object Clone()
	{
		// A shallow copy is complete here, since both fields are ints.
		return MemberwiseClone();
	}
}

public class ItemCounter : MonoBehaviour
{
	public string ItemID;

	private void OnEnable()
	{
		Refresh();
	}

	private void Refresh()
	{
		GetComponent<TextMeshProUGUI>().text = ProfileAssistant.main.RealLocalProfile[ItemID].ToString();
	}

	public static void RefreshAll()
	{
		// FindObjectsOfType returns only counters on active objects; inactive ones redraw through
		// OnEnable when shown.
		foreach (ItemCounter counter in FindObjectsOfType<ItemCounter>())
		{
			counter.Refresh();
		}
	}
}

public enum NotificationCounterNames
{
	CollectionsChest
}

public class NotificationCounter : MonoBehaviour
{
	public NotificationCounterNames CounterName;
	public GameObject Badge;

	private void OnEnable()
	{
		Refresh();
	}

	private void Refresh()
	{
		// The badge shows only for a positive count, so 0 or -1 hides it.
		Badge.SetActive(ProfileAssistant.main.local_profile.WorldNotificationCounters[CounterName] > 0);
	}

	public static void RefreshAll()
	{
		foreach (NotificationCounter counter in FindObjectsOfType<NotificationCounter>())
		{
			counter.Refresh();
		}
	}
}

public enum achievGlobalTypes
{
	WorldSecondary
}

public enum achievTypes
{
	SecBuildAllBuildings
}

public class AchievAssistant : MonoBehaviour
{
	public static AchievAssistant main;

	private void Awake()
	{
		main = this;
	}

	public void ChangeAchievState(achievGlobalTypes globalType, achievTypes type, string param, string world, int count)
	{
		// Each part is formatted with ToString, so enums give their names and an empty param
		// leaves an empty segment: WorldSecondary, SecBuildAllBuildings, "" and "0" give
		// "WorldSecondary/SecBuildAllBuildings//0".
		string key = string.Join("/", globalType, type, param, world);
		Dictionary<string, int> achievements = ProfileAssistant.main.RealLocalProfile.achievements;
		// GetValueOrDefault gives 0 for a new key, so the first call stores count and each later
		// call adds to it.
		achievements[key] = achievements.GetValueOrDefault(key) + count;
	}
}

public class SessionAssistant : MonoBehaviour
{
	public static SessionAssistant main;

	public List<string> ObjectsToCheck = new List<string>();

	private void Awake()
	{
		main = this;
	}
}

public class ControlAssistant : MonoBehaviour
{
	public static ControlAssistant main;

	public bool ShiftPressed
	{
		get { return Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift); }
	}

	private void Awake()
	{
		main = this;
	}
}

public static class ZXInteraction
{
	public static bool GlobalInteraction = true;

	public static void SetGlobalInteraction(bool value)
	{
		GlobalInteraction = value;
	}
}

public static class ZXExtensions
{
	public static Transform FindDeepChild(this Transform parent, string name, bool includeInactive = true)
	{
		// Searches the whole subtree, inactive objects included unless told otherwise, and returns
		// the first match in GetComponentsInChildren order apart from parent itself, or null when
		// nothing matches.
		return parent.GetComponentsInChildren<Transform>(includeInactive).FirstOrDefault(x => x != parent && x.name == name);
	}
}

public enum DebugName
{
	MapTutorials
}

public static class DebugHelper
{
	public static void Log(DebugName name, string message)
	{
		Debug.Log(name + ": " + message);
	}

	public static void LogFormat(DebugName name, string format, params object[] args)
	{
		Log(name, string.Format(format, args));
	}

	public static void LogError(DebugName name, string message)
	{
		Debug.LogError(name + ": " + message);
	}
}
