/*
 * Shared lookups for the map: content templates found by object name, a table of sprites for item
 * IDs, award containers that fill counts by matching child names, the air station's award page,
 * the current language, the avatar image and the folder holding the slots. The singletons set main
 * in Awake, so they are usable only after the scene is active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ContentAssistant : MonoBehaviour
{
	public static ContentAssistant main;

	public List<GameObject> cItems = new List<GameObject>();

	private void Awake()
	{
		main = this;
	}

	public GameObject GetItem(string name)
	{
		// Returns the first template with that name, or null when none matches.
		return cItems.Find(x => x.name == name);
	}

	public T GetPrefab<T>(string name)
	{
		// A missing name makes GetItem return null, so the GetComponent call then throws.
		return GetItem(name).GetComponent<T>();
	}
}

public class ItemSprites : MonoBehaviour
{
	public ItemSprite[] Sprites;

	[Serializable]
	public class ItemSprite
	{
		public string ItemID;
		public Sprite SpriteRef;
	}
}

public class ItemUIContainer : MonoBehaviour
{
	public string Key;
	public int ItemsMax;

	public void SetItemValues(InventoryPrefabItemInfo[] awards)
	{
		foreach (Transform item in transform)
		{
			// A child whose name matches no award ItemID keeps its current text.
			InventoryPrefabItemInfo award = awards.FirstOrDefault(x => x.ItemID == item.name);

			if (award != null)
			{
				item.GetComponentInChildren<TextMeshProUGUI>().text = award.Count.ToString();
			}
		}
	}
}

// The "Award_AirStation" page: the vouchers that the air station gives.
public class AirStationAwardPopup : MixAwardPopupBase
{
	public OpenLevelBuilding Station;

	private void OnEnable()
	{
		// The awards are copied again each time the page opens, so changes to the station's
		// vouchers appear the next time it is shown.
		awards = Station.Vauchers;
		SetContent();
	}
}

public interface IOrientationUpdateListener
{
	void OrientationChanged(bool visible);
}

public class LocalizationAssistant : MonoBehaviour
{
	public static LocalizationAssistant main;

	public List<SystemLanguage> languages = new List<SystemLanguage>();
	public SystemLanguage current_language;

	private void Awake()
	{
		main = this;
	}

	public void LearnLanguage(SystemLanguage language)
	{
		current_language = language;
		Debug.Log("Language learnt: " + language);
	}
}

public class UserAvatarUI : MonoBehaviour
{
	public void Refresh()
	{
		GetComponent<Image>().sprite = Online.main.avatar;
	}
}

public class Slot : MonoBehaviour
{
	public static Transform folder;

	private void Awake()
	{
		// Each Slot sets the same static field, so the last one to wake wins; in Scene every slot
		// shares the parent "Slots".
		folder = transform.parent;
	}
}
