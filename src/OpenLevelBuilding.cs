/*
 * Keeps a shown building's sign green or red each frame by whether the profile holds every price
 * item's count, until StopChangingSign is called. A click on a shown building calls Purchase, and
 * ReceiveVauchers adds the voucher counts, saves if asked, and refreshes the item counters.
 */
using System.Linq;
using UnityEngine;

public class OpenLevelBuilding : Building
{
	public InventoryItemInfo[] PriceItems;
	public InventoryPrefabItemInfo[] Vauchers;
	public BuildingSign Sign;

	private bool changingSign = true;

	public bool IsEnoughResources
	{
		get
		{
			// All is true for an empty price list, so a building with no price items counts as
			// affordable.
			return PriceItems.All(x => ProfileAssistant.main.RealLocalProfile[x.ItemID] >= x.Count);
		}
	}

	private void Update()
	{
		if (changingSign && State == BuildingState.Shown)
		{
			Sign.GetComponent<SignSprite>().SetImage(IsEnoughResources ? BuildingSign.SignType.Green : BuildingSign.SignType.Red);
		}
	}

	public void StopChangingSign()
	{
		changingSign = false;
	}

	public void HideSign()
	{
		Sign.gameObject.SetActive(false);
	}

	public void ReceiveVauchers(bool save)
	{
		foreach (InventoryPrefabItemInfo info in Vauchers)
		{
			ProfileAssistant.main.RealLocalProfile[info.ItemID] += info.Count;
		}

		if (save)
		{
			ProfileAssistant.main.SaveUserInventory();
		}

		ItemCounter.RefreshAll();
	}

	public override void OnClick()
	{
		if (State == BuildingState.Shown)
		{
			Purchase();
		}
	}
}

public class BuildingSign : MonoBehaviour
{
	public enum SignType
	{
		Green,
		Red
	}
}
